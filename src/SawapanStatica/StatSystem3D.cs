using System;
using System.Collections.Generic;

namespace SawapanStatica
{
    /// <summary>
    /// The 3D topology-optimisation grid: cubic cells (Cubes) on grid nodes (Nodes).
    /// </summary>
    public abstract class StatSystem3D : StatTopoSystem
    {
        /// <summary>What a coloured result mesh is coloured by.</summary>
        public enum MESHCOLORMODE
        {
            /// <summary>Cell density.</summary>
            DENSITY = 0,
            /// <summary>Von Mises stress.</summary>
            VONMISESSTRESS = 1,
            /// <summary>Length of the displacement.</summary>
            DISPLACEMENT = 2,
            /// <summary>The largest principal stress, Values[0].</summary>
            PRINCIPALSTRESS = 3,
            /// <summary>
            /// Position: a vertex's offset from the bounding box's lowest corner divided by the box
            /// diagonal, taken as red, green and blue.
            /// </summary>
            NORMTOBOUNDINGBOXDIAG = 4,
        }

        public bool PeriodicZ { get; set; }

        /// <summary>The nodes, keyed by node number (Values runs in key order).</summary>
        public SortedDictionary<int, StatNode3D> Nodes { get; } = new SortedDictionary<int, StatNode3D>();

        /// <summary>The cells, keyed by cell number; every per-cell list follows Values order.</summary>
        public SortedDictionary<int, StatCube> Cubes { get; } = new SortedDictionary<int, StatCube>();

        public override void Clear()
        {
            base.Clear();
            Nodes.Clear();
            Cubes.Clear();
        }

        /// <summary>
        /// One FE analysis of the current load case: fills the nodes' u, the cells' stresses and
        /// MaxDeflection. A negative penalization means OptPenalizationFactor.
        /// </summary>
        public void SolveSystem(float penalization)
        {
            throw new NotImplementedException();
        }

        /// <summary>Sets each node's density from the cells around it.</summary>
        public void CalculateDensitiesAtNodes()
        {
            throw new NotImplementedException();
        }

        /// <summary>One smoothing pass over the cell densities.</summary>
        public void AverageDensities()
        {
            throw new NotImplementedException();
        }

        /// <summary>Runs the given number of optimisation steps against all load cases or the current one.</summary>
        public void Optimization(int iterations, bool allCases)
        {
            throw new NotImplementedException();
        }

        /// <summary>Splits every cell in eight: ElementSize halves, ResolutionX doubles.</summary>
        public void Subdivide()
        {
            throw new NotImplementedException();
        }

        /// <summary>Removes the cells whose density is below threshold, and nodes left unused.</summary>
        public void DeleteElementsBelowThreshold(double threshold)
        {
            throw new NotImplementedException();
        }
    }
}
