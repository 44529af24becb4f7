using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Factorization;

namespace SawapanStatica
{
    /// <summary>
    /// Principal values and unit directions of a symmetric 3D tensor: Values[i] belongs to
    /// Vector[i], largest value first. Starts as the zero tensor's: values 0, the X, Y and Z axes.
    /// </summary>
    public class EigenSystem3D
    {
        public double[] Values = new double[3];
        public C_vector[] Vector = { new C_vector(1, 0, 0), new C_vector(0, 1, 0), new C_vector(0, 0, 1) };

        /// <summary>Takes the principal values and directions of the tensor with these components.</summary>
        public void Solve(double xx, double yy, double zz, double xy, double yz, double zx)
        {
            var evd = Matrix<double>.Build.DenseOfArray(new[,] { { xx, xy, zx }, { xy, yy, yz }, { zx, yz, zz } }).Evd(Symmetricity.Symmetric);
            var v = evd.EigenVectors;
            for (int i = 0; i < 3; i++)
            {
                Values[i] = evd.EigenValues[2 - i].Real;
                Vector[i] = new C_vector(v[0, 2 - i], v[1, 2 - i], v[2, 2 - i]);
            }
        }
    }
}
