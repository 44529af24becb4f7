using System;
using System.Collections.Generic;

namespace Sawapansolversnet
{
    /// <summary>
    /// Dense real symmetric eigen solver. A matrix comes in flat (n×n, row-major); the results are
    /// read back from the properties after a Calculate call, which replaces earlier results.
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
            throw new NotImplementedException();
        }

        /// <summary>count eigenpairs of the flat n×n matrix (count ≤ 0 or ≥ n: all).</summary>
        public void CalculateEigenSystem(IList<double> matrix, int n, int count)
        {
            throw new NotImplementedException();
        }
    }
}
