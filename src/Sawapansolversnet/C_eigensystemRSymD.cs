using System;
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;

namespace Sawapansolversnet
{
    /// <summary>
    /// Dense real symmetric eigen solver. A matrix comes in flat (n×n, row-major); the results are
    /// read back from the properties after a Calculate call, which replaces earlier results.
    /// Eigenvalues ascend; the eigenvectors are orthonormal (MathNet's symmetric EVD).
    /// </summary>
    public class C_eigensystemRSymD
    {
        /// <summary>Number of eigenpairs available after the last Calculate call.</summary>
        public int NumberOfVectorsCalculated { get; private set; }

        /// <summary>n, the length of one eigenvector.</summary>
        public int Dimension { get; private set; }

        /// <summary>Eigenvalue i, aligned with eigenvector i.</summary>
        public double[] EigenValues { get; private set; } = new double[0];

        /// <summary>Flat, vector after vector: entry i*Dimension + j is component j of vector i.</summary>
        public double[] EigenVectors { get; private set; } = new double[0];

        /// <summary>All n eigenpairs of the flat n×n matrix.</summary>
        public void CalculateCompleteEigenSystem(IList<double> matrix, int n)
        {
            CalculateEigenSystem(matrix, n, n);
        }

        /// <summary>The count smallest eigenpairs of the flat n×n matrix (count ≤ 0 or ≥ n: all).</summary>
        public void CalculateEigenSystem(IList<double> matrix, int n, int count)
        {
            CheckSize(matrix.Count, n, "matrix");
            var evd = Matrix<double>.Build.Dense(n, n, (i, j) => matrix[i * n + j]).Evd(Symmetricity.Symmetric);
            int k = count <= 0 || count > n ? n : count;
            var values = new double[k];
            var vectors = new double[k * n];
            for (int i = 0; i < k; i++)
            {
                values[i] = evd.EigenValues[i].Real;
                for (int j = 0; j < n; j++) vectors[i * n + j] = evd.EigenVectors[j, i];
            }
            Dimension = n;
            NumberOfVectorsCalculated = k;
            EigenValues = values;
            EigenVectors = vectors;
        }

        internal static void CheckSize(int count, int n, string what)
        {
            if (n < 1 || count != n * n) throw new ArgumentException("the " + what + " has " + count + " values; " + n + " columns need " + n * n);
        }
    }
}
