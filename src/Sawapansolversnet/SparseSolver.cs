using System;
using System.Collections.Generic;

namespace Sawapansolversnet
{
    /// <summary>
    /// Sparse linear system A X = B of n unknowns: Initialize, fill B, add entries and locked
    /// values, then BuildSparseMatrix and CallPardisoSolver; the solution is X. Indices are 0-based.
    /// </summary>
    public class SparseSolver
    {
        private int n;
        private readonly Dictionary<(int, int), double> entries = new Dictionary<(int, int), double>();
        private readonly Dictionary<int, double> locked = new Dictionary<int, double>();

        /// <summary>The right-hand side, length n.</summary>
        public double[] B { get; private set; } = new double[0];

        /// <summary>The solution, length n.</summary>
        public double[] X { get; private set; } = new double[0];

        /// <summary>Sets the size to n unknowns and clears B, X, the entries and the locked values.</summary>
        public void Initialize(int n)
        {
            this.n = n;
            B = new double[n];
            X = new double[n];
            entries.Clear();
            locked.Clear();
        }

        /// <summary>Adds value to A[row, col]; repeated entries sum.</summary>
        public void AddValue(uint row, uint col, double value)
        {
            var key = (CheckIndex(row), CheckIndex(col));
            entries.TryGetValue(key, out double a);
            entries[key] = a + value;
        }

        /// <summary>Fixes x[index] = value (a Dirichlet condition).</summary>
        public void LockVariableValue(uint index, double value)
        {
            locked[CheckIndex(index)] = value;
        }

        /// <summary>Assembles the compressed matrix from the entries and the locked values.</summary>
        public void BuildSparseMatrix()
        {
            throw new NotImplementedException();
        }

        /// <summary>Solves A X = B into X.</summary>
        public void CallPardisoSolver()
        {
            throw new NotImplementedException();
        }

        private int CheckIndex(uint i)
        {
            if (i >= n) throw new ArgumentOutOfRangeException(nameof(i), "index " + i + " is outside the system size " + n);
            return (int)i;
        }
    }
}
