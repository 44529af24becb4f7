using System;
using System.Collections.Generic;

namespace Sawapansolversnet
{
    /// <summary>
    /// Dense complex Hermitian eigen solver for H = Re + i·Im, both given flat (n×n, row-major);
    /// the results are read back from the properties after a Calculate call.
    /// </summary>
    public class C_eigensystemHermD
    {
        /// <summary>Number of eigenpairs available after the last Calculate call.</summary>
        public int NumberOfVectorsCalculated { get; private set; }

        /// <summary>n, the length of one eigenvector.</summary>
        public int Dimension { get; private set; }

        /// <summary>Eigenvalue i (real), aligned with eigenvector i.</summary>
        public double[] EigenValues { get; private set; } = new double[0];

        /// <summary>Row i*Dimension + j holds component j of vector i: [row, 0] real, [row, 1] imaginary.</summary>
        public double[,] EigenVectors { get; private set; } = new double[0, 2];

        /// <summary>All n eigenpairs of H.</summary>
        public void CalculateCompleteEigenSystem(IList<double> re, IList<double> im, int n)
        {
            throw new NotImplementedException();
        }

        /// <summary>count eigenpairs of H (count ≤ 0 or ≥ n: all).</summary>
        public void CalculateEigenSystem(IList<double> re, IList<double> im, int n, int count)
        {
            throw new NotImplementedException();
        }
    }
}
