namespace SawapanStatica
{
    /// <summary>
    /// Principal values and directions of a symmetric 2D tensor: Values[0] is the larger value,
    /// VectorGlobal[i] its unit direction in global 3D.
    /// </summary>
    public partial class EigenSystem2D
    {
        public double[] Values = new double[2];
        public C_vector[] VectorGlobal = { new C_vector(1, 0, 0), new C_vector(0, 1, 0) };
    }
}
