namespace SawapanStatica
{
    /// <summary>A node of the 3D topology grid.</summary>
    public class StatNode3D
    {
        public C_vector p;

        /// <summary>Displacement from the last analysis.</summary>
        public C_vector u = new C_vector();

        /// <summary>Nodal force [N] of the current load case, region loads included.</summary>
        public C_vector AppliedLoad = new C_vector();

        /// <summary>Nodal force [N] of the load regions, part of every load case.</summary>
        public C_vector RegionLoad = new C_vector();

        /// <summary>The fixed translations.</summary>
        public SUPPORTTYPES SupportType;

        /// <summary>Mean density of the cells around the node (CalculateDensitiesAtNodes).</summary>
        public double Density;

        public StatNode3D(C_vector p)
        {
            this.p = p;
        }
    }
}
