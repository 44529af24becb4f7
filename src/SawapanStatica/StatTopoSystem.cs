using System;
using System.Collections.Generic;
using SawapanStatRhino;

namespace SawapanStatica
{
    /// <summary>
    /// The settings, results and load cases that the 2D and 3D topology-optimisation grids share.
    /// </summary>
    public abstract class StatTopoSystem
    {
        /// <summary>Edge length of the square (2D) or cubic (3D) cells.</summary>
        public double ElementSize { get; set; }

        /// <summary>Number of cells along X.</summary>
        public int ResolutionX { get; set; }

        /// <summary>Self-weight coefficient: self weight = density × 9.81 × volume × DeadLoadFactor.</summary>
        public double DeadLoadFactor { get; set; }

        /// <summary>Strength of the density smoothing in each optimisation step.</summary>
        public double OptDensitySmoothingStrength { get; set; } = 0.1;

        /// <summary>Exponent p of the stiffness penalisation, stiffness ∝ density^p.</summary>
        public double OptPenalizationFactor { get; set; } = 3.0;

        /// <summary>Target mean density as a fraction (0.4 = 40 %), despite the name.</summary>
        public double OptTargetDensityPercent { get; set; } = 0.4;

        /// <summary>Lowest density a cell may take.</summary>
        public double OptMinimumAllowedDensity { get; set; } = 0.001;

        public bool PeriodicX { get; set; }

        public bool PeriodicY { get; set; }

        /// <summary>Largest nodal displacement of the last analysis.</summary>
        public double MaxDeflection { get; set; }

        /// <summary>The load cases, registered by RStatLoadCase.ApplyToSystem.</summary>
        public List<RStatLoadCase> LoadCases { get; } = new List<RStatLoadCase>();

        /// <summary>Index into LoadCases of the case analysed when not all cases are.</summary>
        public int CurrentLoadCase { get; set; }

        /// <summary>Index of the load case analysed alone: CurrentLoadCase within range, -1 without cases.</summary>
        protected int CurrentIndex => LoadCases.Count == 0 ? -1 : Math.Min(Math.Max(CurrentLoadCase, 0), LoadCases.Count - 1);

        /// <summary>The load case analysed alone, null without cases.</summary>
        protected RStatLoadCase Current => CurrentIndex < 0 ? null : LoadCases[CurrentIndex];

        /// <summary>
        /// The optimality-criteria update of a free cell of density x towards candidate: at most 0.2 away,
        /// between OptMinimumAllowedDensity and 1.
        /// </summary>
        protected double MoveLimited(double x, double candidate) => Math.Max(Math.Max(OptMinimumAllowedDensity, x - 0.2), Math.Min(Math.Min(1, x + 0.2), candidate));

        /// <summary>The window opened by LaunhProgressWindow, closed when an action is done.</summary>
        protected ProgressWindow Progress;

        protected void CloseProgress()
        {
            Progress?.Close();
            Progress = null;
        }

        /// <summary>Closes the progress window and gives the error to throw.</summary>
        protected Exception Fail(string message)
        {
            CloseProgress();
            return new InvalidOperationException(message);
        }

        /// <summary>Puts the load case's loads on the grid, as RStatLoadCase.Apply asks.</summary>
        public abstract void ApplyLoadCase(RStatLoadCase loadCase, bool keepExisting);

        /// <summary>Drops the grid and the results of the last analysis; settings and load cases stay.</summary>
        public virtual void Clear()
        {
            ElementSize = 0;
            ResolutionX = 0;
            MaxDeflection = 0;
        }
    }
}
