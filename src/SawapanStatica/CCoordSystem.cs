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

        public CCoordSystem(C_vector origin, C_vector ex, C_vector ey, C_vector ez)
        {
            Origin = origin;
            Ex = ex;
            Ey = ey;
            Ez = ez;
        }
    }
}
