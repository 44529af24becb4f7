using System;

namespace SawapanStatica
{
    /// <summary>Jacobi-preconditioned conjugate gradients for a symmetric positive definite operator.</summary>
    internal static class ConjugateGradient
    {
        /// <summary>
        /// Improves x towards A x = b, with mul(v, Av) applying A and diag its positive diagonal, until
        /// |b − A x| ≤ tol·|b| or after maxIterations steps.
        /// </summary>
        public static void Solve(Action<double[], double[]> mul, double[] diag, double[] b, double[] x, double tol, int maxIterations)
        {
            int n = b.Length;
            double[] r = new double[n], z = new double[n], q = new double[n];
            mul(x, q);
            double rz = 0, stop = tol * tol * Dot(b, b);
            for (int i = 0; i < n; i++) { r[i] = b[i] - q[i]; z[i] = r[i] / diag[i]; rz += r[i] * z[i]; }
            var p = (double[])z.Clone();
            for (int it = 0; it < maxIterations && Dot(r, r) > stop; it++)
            {
                mul(p, q);
                double pq = Dot(p, q), rzn = 0;
                if (pq <= 0) break;
                double al = rz / pq;
                for (int i = 0; i < n; i++)
                {
                    x[i] += al * p[i];
                    r[i] -= al * q[i];
                    z[i] = r[i] / diag[i];
                    rzn += r[i] * z[i];
                }
                for (int i = 0; i < n; i++) p[i] = z[i] + rzn / rz * p[i];
                rz = rzn;
            }
        }

        static double Dot(double[] a, double[] b)
        {
            double d = 0;
            for (int i = 0; i < a.Length; i++) d += a[i] * b[i];
            return d;
        }
    }
}
