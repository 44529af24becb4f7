namespace SawapanStatica
{
    /// <summary>
    /// A local frame: origin and unit axes Ex, Ey (in-plane) and Ez (normal), in global coordinates.
    /// </summary>
    public partial class CCoordSystem
    {
        public C_vector Origin;
        public C_vector Ex;
        public C_vector Ey;
        public C_vector Ez;

        /// <summary>The global frame.</summary>
        public CCoordSystem()
            : this(new C_vector(), new C_vector(1, 0, 0), new C_vector(0, 1, 0), new C_vector(0, 0, 1))
        {
        }

        public CCoordSystem(C_vector origin, C_vector ex, C_vector ey, C_vector ez)
        {
            Origin = origin;
            Ex = ex;
            Ey = ey;
            Ez = ez;
        }

        /// <summary>Global vector from local components along Ex, Ey, Ez.</summary>
        public C_vector LocalToGlobalVector(double a, double b, double c)
        {
            return new C_vector(Ex.x * a + Ey.x * b + Ez.x * c, Ex.y * a + Ey.y * b + Ez.y * c, Ex.z * a + Ey.z * b + Ez.z * c);
        }
    }
}
