namespace SawapanStatica
{
    /// <summary>A node of the 3D topology grid.</summary>
    public class StatNode3D
    {
        public C_vector p;

        /// <summary>Displacement from the last analysis.</summary>
        public C_vector u = new C_vector();

        /// <summary>Nodal force [N].</summary>
        public C_vector AppliedLoad = new C_vector();

        /// <summary>The fixed translations.</summary>
        public SUPPORTTYPES SupportType;

        public StatNode3D(C_vector p)
        {
            this.p = p;
        }
    }
}
