using System;
using System.Collections.Generic;
using System.Linq;

namespace SawapanStatica
{
    /// <summary>Symmetric matrix stored by rows from each row's first non-zero column (a skyline), factorised in place as L·Lᵀ.</summary>
    internal sealed class Skyline
    {
        readonly int[] first;
        readonly double[][] a;

        /// <summary>
        /// The profile of elements over n unknowns: each row starts at the smallest unknown of the elements that hold it
        /// (an element's negative entries, fixed DOFs, are left out).
        /// </summary>
        public Skyline(int n, IEnumerable<int[]> elements)
        {
            first = Enumerable.Range(0, n).ToArray();
            foreach (int[] e in elements)
            {
                var ids = e.Where(d => d >= 0).ToList();
                if (ids.Count == 0) continue;
                int min = ids.Min();
                foreach (int d in ids) first[d] = Math.Min(first[d], min);
            }
            a = first.Select((f, i) => new double[i - f + 1]).ToArray();
        }

        /// <summary>Adds v at (i, j), j &lt;= i, inside the profile.</summary>
        public void Add(int i, int j, double v)
        {
            a[i][j - first[i]] += v;
        }

        /// <summary>Cholesky factorisation; returns the first row whose pivot vanishes (relative to its diagonal), or -1.</summary>
        public int Factor()
        {
            for (int i = 0; i < a.Length; i++)
            {
                double d0 = a[i][i - first[i]];
                for (int j = first[i]; j <= i; j++)
                {
                    double s = a[i][j - first[i]];
                    for (int k = Math.Max(first[i], first[j]); k < j; k++) s -= a[i][k - first[i]] * a[j][k - first[j]];
                    if (j < i) a[i][j - first[i]] = s / a[j][j - first[j]];
                    else if (!(s > 1e-11 * d0)) return i;
                    else a[i][i - first[i]] = Math.Sqrt(s);
                }
            }
            return -1;
        }

        /// <summary>Solves L·Lᵀ x = b.</summary>
        public double[] Solve(double[] b)
        {
            var x = (double[])b.Clone();
            for (int i = 0; i < x.Length; i++)
            {
                for (int k = first[i]; k < i; k++) x[i] -= a[i][k - first[i]] * x[k];
                x[i] /= a[i][i - first[i]];
            }
            for (int i = x.Length - 1; i >= 0; i--)
            {
                x[i] /= a[i][i - first[i]];
                for (int k = first[i]; k < i; k++) x[k] -= a[i][k - first[i]] * x[i];
            }
            return x;
        }
    }
}
