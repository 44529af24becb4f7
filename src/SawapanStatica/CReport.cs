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

        /// <summary>Counts one call of name.</summary>
        public static void Call(string name)
        {
            FCalls.TryGetValue(name, out int n);
            FCalls[name] = n + 1;
        }
    }
}
