namespace SawapanStatica
{
    /// <summary>A node of the 2D topology grid.</summary>
    public class StatNode2D
    {
        /// <summary>Index, equal to the node's position in StatSystem2D.Nodes.Values.</summary>
        public int id;

        public C_vector2D p;

        /// <summary>Displacement from the last analysis.</summary>
        public C_vector2D u;

        /// <summary>Nodal force [N].</summary>
        public C_vector2D AppliedLoad;

        /// <summary>The fixed degrees of freedom.</summary>
        public BOUNDARYCONDITIONS SupportType;

        /// <summary>Displacement given to the fixed degrees of freedom.</summary>
        public C_vector2D PrescribedDisplacement;

        /// <summary>Mean density of the cells around the node.</summary>
        public double Density;

        /// <summary>Stress averaged from the cells around the node.</summary>
        public StatStress2D Stress = new StatStress2D();

        public StatNode2D(int id, C_vector2D p)
        {
            this.id = id;
            this.p = p;
        }
    }
}
