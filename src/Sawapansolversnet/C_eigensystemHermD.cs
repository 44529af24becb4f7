using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;
using NComplex = System.Numerics.Complex;

namespace Sawapansolversnet
{
    /// <summary>
    /// Dense complex Hermitian eigen solver for H = Re + i·Im, both given flat (n×n, row-major);
    /// the results are read back from the properties after a Calculate call, which replaces earlier
    /// results. Eigenvalues ascend; the eigenvectors are orthonormal.
    /// </summary>
    public class C_eigensystemHermD
    {
        /// <summary>Number of eigenpairs available after the last Calculate call.</summary>
        public int NumberOfVectorsCalculated { get; private set; }

        /// <summary>n, the length of one eigenvector.</summary>
        public int Dimension { get; private set; }

        /// <summary>Eigenvalue i (real), aligned with eigenvector i.</summary>
        public double[] EigenValues { get; private set; } = new double[0];

        /// <summary>Row i*Dimension + j holds component j of vector i: [row, 0] real, [row, 1] imaginary.</summary>
        public double[,] EigenVectors { get; private set; } = new double[0, 2];

        /// <summary>All n eigenpairs of H.</summary>
        public void CalculateCompleteEigenSystem(IList<double> re, IList<double> im, int n)
        {
            CalculateEigenSystem(re, im, n, n);
        }

        /// <summary>The count smallest eigenpairs of H (count ≤ 0 or ≥ n: all).</summary>
        public void CalculateEigenSystem(IList<double> re, IList<double> im, int n, int count)
        {
            C_eigensystemRSymD.CheckSize(re.Count, n, "real matrix");
            C_eigensystemRSymD.CheckSize(im.Count, n, "imaginary matrix");
            var evd = Matrix<NComplex>.Build.Dense(n, n, (i, j) => new NComplex(re[i * n + j], im[i * n + j])).Evd(Symmetricity.Hermitian);
            int k = count <= 0 || count > n ? n : count;
            var values = new double[k];
            var vectors = new double[k * n, 2];
            for (int i = 0; i < k; i++)
            {
                values[i] = evd.EigenValues[i].Real;
                for (int j = 0; j < n; j++)
                {
                    NComplex c = evd.EigenVectors[j, i];
                    vectors[i * n + j, 0] = c.Real;
                    vectors[i * n + j, 1] = c.Imaginary;
                }
            }
            Dimension = n;
            NumberOfVectorsCalculated = k;
            EigenValues = values;
            EigenVectors = vectors;
        }
    }
}
