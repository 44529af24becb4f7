namespace SawapanStatica
{
    /// <summary>
    /// An isotropic material in SI units: Em and Gm in Pa, Density in kg/m³, YieldStress in Pa.
    /// Setting MaterialType to a stock type loads that type's values; Custom keeps the current ones.
    /// </summary>
    public partial class StatMaterial
    {
        public string Name;
        public double Em;
        public double Gm;
        public double Poisson;
        public double Density;
        public double YieldStress;
        MATERIALTYPES type;

        // E [Pa], Poisson ratio, density [kg/m³], yield or design strength [Pa], by MATERIALTYPES value 1..12.
        static readonly double[,] Stock =
        {
            { 69e9, 0.33, 2700, 240e6 },   // Aluminium (6061-T6)
            { 210e9, 0.30, 7850, 250e6 },  // Steel
            { 193e9, 0.29, 8000, 215e6 },  // StainlessSteel (304)
            { 114e9, 0.34, 4430, 880e6 },  // Titanium (Ti-6Al-4V)
            { 117e9, 0.34, 8960, 70e6 },   // Copper
            { 100e9, 0.34, 8500, 200e6 },  // Brass
            { 110e9, 0.26, 7200, 130e6 },  // CastIron (grey)
            { 30e9, 0.20, 2400, 30e6 },    // Concrete (C30, compressive)
            { 70e9, 0.22, 2500, 45e6 },    // Glass (float, tensile design)
            { 11e9, 0.30, 420, 24e6 },     // Softwood (C24, along the grain)
            { 14e9, 0.30, 700, 40e6 },     // Hardwood (D40, along the grain)
            { 2.3e9, 0.35, 1050, 40e6 }    // ABSPlastic
        };

        public StatMaterial(MATERIALTYPES type, string name)
        {
            Name = name;
            MaterialType = type;
        }

        public MATERIALTYPES MaterialType
        {
            get { return type; }
            set
            {
                type = value;
                int i = (int)value - 1;
                if (i < 0 || i >= Stock.GetLength(0)) return;
                Em = Stock[i, 0];
                Poisson = Stock[i, 1];
                Density = Stock[i, 2];
                YieldStress = Stock[i, 3];
                Gm = 0.5 * Em / (1 + Poisson);
            }
        }

        public override string ToString()
        {
            return "Material " + Name + " (" + type + ")";
        }
    }
}
