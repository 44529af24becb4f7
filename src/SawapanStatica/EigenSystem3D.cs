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
    }
}
