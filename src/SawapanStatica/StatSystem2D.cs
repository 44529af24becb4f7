using System;
using System.Collections.Generic;

namespace SawapanStatica
{
    /// <summary>
    /// The 2D topology-optimisation grid: square plane-stress cells (Quads) on grid nodes (Nodes)
    /// in the world XY plane.
    /// </summary>
    public abstract class StatSystem2D : StatTopoSystem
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
            /// <summary>The larger principal stress, EigenVal1.</summary>
            PRINCIPALSTRESS = 3,
        }

        /// <summary>The nodes, keyed by id, so Values runs in id order (ids are 0..N-1).</summary>
        public SortedDictionary<int, StatNode2D> Nodes { get; } = new SortedDictionary<int, StatNode2D>();

        /// <summary>The cells, keyed by cell number; every per-cell list follows Values order.</summary>
        public SortedDictionary<int, StatPlate2DSquare> Quads { get; } = new SortedDictionary<int, StatPlate2DSquare>();

        /// <summary>Step length of a stress line.</summary>
        public double StressLineStep { get; set; }

        /// <summary>Most steps a stress line takes.</summary>
        public int StressLineMaxSteps { get; set; }

        public override void Clear()
        {
            base.Clear();
            Nodes.Clear();
            Quads.Clear();
        }

        /// <summary>
        /// One FE analysis: fills the nodes' u and Stress, the cells' Stress and VonMisesStress and
        /// MaxDeflection. adjoint solves the compliant mechanism's dummy load instead of the applied
        /// loads; a negative penalization means OptPenalizationFactor.
        /// </summary>
        public void SolveSystem(bool adjoint, float penalization)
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

        /// <summary>
        /// Runs the given number of optimisation steps against all load cases or the current one,
        /// for stiffness or, if compliantMechanism, for a compliant mechanism.
        /// </summary>
        public void Optimization(int iterations, bool allCases, bool compliantMechanism)
        {
            throw new NotImplementedException();
        }

        /// <summary>Splits every cell in four: ElementSize halves, ResolutionX doubles, ids stay 0..N-1.</summary>
        public void Subdivide()
        {
            throw new NotImplementedException();
        }

        /// <summary>Removes the cells whose density is below threshold, and nodes left unused; ids stay 0..N-1.</summary>
        public void DeleteElementsBelowThreshold(double threshold)
        {
            throw new NotImplementedException();
        }
    }
}
