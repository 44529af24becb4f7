namespace SawapanStatica
{
    /// <summary>A cubic cell of the 3D topology grid.</summary>
    public class StatCube
    {
        public C_vector CentrePoint;

        /// <summary>Density, from OptMinimumAllowedDensity to 1.</summary>
        public double Density;

        /// <summary>True where a density region sets the density; optimisation leaves it alone.</summary>
        public bool IsDensityFixed;

        public double VonMisesStress;

        /// <summary>Principal stresses of the cell, largest first.</summary>
        public EigenSystem3D PrincipalStressSystem = new EigenSystem3D();

        public StatCube(C_vector centrePoint)
        {
            CentrePoint = centrePoint;
        }
    }
}
