using SawapanStatica;

namespace SawapanStatRhino
{
    /// <summary>The cross section that the Cross Section component builds (shape methods in StatCrossSection).</summary>
    public partial class RStatCrossSection : StatCrossSection
    {
        public RStatCrossSection(string name, StatMaterial material)
            : base(name, material)
        {
        }
    }
}
