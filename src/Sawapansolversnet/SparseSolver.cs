using System;
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;

namespace Sawapansolversnet
{
    /// <summary>
    /// Sparse linear system A X = B of n unknowns: Initialize, fill B, add entries and locked
    /// values, then BuildSparseMatrix and CallPardisoSolver; the solution is X. Indices are 0-based.
    /// A locked unknown's row becomes the identity and its column moves to the right-hand side.
    /// </summary>
    public class SparseSolver
    {
        private int n;
        private readonly Dictionary<(int, int), double> entries = new Dictionary<(int, int), double>();
        private readonly Dictionary<int, double> locked = new Dictionary<int, double>();
        private SparseMatrix a;
        private double[] rhs;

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
            entries.TryGetValue(key, out double sum);
            entries[key] = sum + value;
        }

        /// <summary>Fixes x[index] = value (a Dirichlet condition).</summary>
        public void LockVariableValue(uint index, double value)
        {
            locked[CheckIndex(index)] = value;
        }

        /// <summary>Assembles the compressed matrix from the entries and the locked values.</summary>
        public void BuildSparseMatrix()
        {
            rhs = (double[])B.Clone();
            var cells = new List<Tuple<int, int, double>>();
            foreach (var kv in locked)
            {
                cells.Add(Tuple.Create(kv.Key, kv.Key, 1.0));
                rhs[kv.Key] = kv.Value;
            }
            foreach (var e in entries)
            {
                (int r, int c) = e.Key;
                if (locked.ContainsKey(r)) continue;
                if (locked.TryGetValue(c, out double x)) rhs[r] -= e.Value * x;
                else cells.Add(Tuple.Create(r, c, e.Value));
            }
            a = SparseMatrix.OfIndexed(n, n, cells);
        }

        /// <summary>Solves the built system A X = B into X by a managed direct LU factorisation (MathNet).</summary>
        public void CallPardisoSolver()
        {
            X = DenseMatrix.OfMatrix(a).LU().Solve(Vector<double>.Build.DenseOfArray(rhs)).ToArray();
        }

        private int CheckIndex(uint i)
        {
            if (i >= n) throw new ArgumentOutOfRangeException(nameof(i), "index " + i + " is outside the system size " + n);
            return (int)i;
        }
    }
}
