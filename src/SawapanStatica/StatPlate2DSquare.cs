namespace SawapanStatica
{
    /// <summary>A square plane-stress cell of the 2D topology grid.</summary>
    public class StatPlate2DSquare
    {
        /// <summary>The four corner nodes in order round the cell.</summary>
        public StatNode2D[] nd;

        public C_vector2D CentrePoint;

        /// <summary>Density, from OptMinimumAllowedDensity to 1.</summary>
        public double Density;

        /// <summary>True where a density region sets the density; optimisation leaves it alone.</summary>
        public bool IsDensityFixed;

        public double VonMisesStress;

        public StatStress2D Stress = new StatStress2D();

        /// <summary>A cell on four nodes given in order round it; its centre is their mean.</summary>
        public StatPlate2DSquare(StatNode2D n0, StatNode2D n1, StatNode2D n2, StatNode2D n3)
        {
            nd = new[] { n0, n1, n2, n3 };
            CentrePoint = new C_vector2D((n0.p.x + n1.p.x + n2.p.x + n3.p.x) / 4, (n0.p.y + n1.p.y + n2.p.y + n3.p.y) / 4);
        }
    }
}
