namespace SawapanStatica
{
    /// <summary>
    /// A 2D vector or point in the world XY plane: positions, loads, displacements and principal
    /// directions of the 2D topology model. A value type.
    /// </summary>
    public struct C_vector2D
    {
        public double x;
        public double y;

        public C_vector2D(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public double LengthSquared { get { return x * x + y * y; } }

        /// <summary>The same vector in 3D, with z = 0.</summary>
        public C_vector To3D()
        {
            return new C_vector(x, y, 0);
        }
    }
}
