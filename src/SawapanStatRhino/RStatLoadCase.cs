using System;
using System.Collections.Generic;
using SawapanStatica;

namespace SawapanStatRhino
{
    /// <summary>
    /// A load case: the load elements it applies (point loads, load regions, any object: unknown
    /// types are skipped when applied) and the factor on the structure's self weight.
    /// </summary>
    public partial class RStatLoadCase
    {
        public string Name = "Load Case";
        public double SelfWeightFactor = 1.0;
        public List<object> Loads = new List<object>();

        /// <summary>Registers this case in the topology system's LoadCases (once).</summary>
        public void ApplyToSystem(StatTopoSystem system)
        {
            if (!system.LoadCases.Contains(this)) system.LoadCases.Add(this);
        }

        /// <summary>
        /// Puts this case's loads on the cells and nodes of the topology system; with keepExisting
        /// false the loads of earlier cases are replaced rather than added to.
        /// </summary>
        public void Apply(StatTopoSystem system, bool keepExisting)
        {
            system.ApplyLoadCase(this, keepExisting);
        }
    }
}
