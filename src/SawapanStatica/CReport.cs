using System.Collections.Generic;

namespace SawapanStatica
{
    /// <summary>Global count of named library calls, filled while they run and cleared per solve.</summary>
    public static class CReport
    {
        /// <summary>Number of calls per name.</summary>
        public static readonly Dictionary<string, int> FCalls = new Dictionary<string, int>();

        public static void Clear()
        {
            FCalls.Clear();
        }
    }
}
