using System;

namespace SawapanStatica
{
    /// <summary>A dense vector of doubles, e.g. one eigenvector or one spectrum.</summary>
    public class BigVector
    {
        /// <summary>The components.</summary>
        public double[] U;

        public BigVector(int n)
        {
            U = new double[n];
        }

        /// <summary>
        /// Scales in place so that the largest magnitude is 1 and the values lie in [-1, 1]; a
        /// zero vector stays as it is.
        /// </summary>
        public void NormalizeAbsMax()
        {
            double max = 0;
            foreach (double u in U) max = Math.Max(max, Math.Abs(u));
            if (max == 0) return;
            for (int i = 0; i < U.Length; i++) U[i] /= max;
        }
    }
}
