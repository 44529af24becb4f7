using System;
using System.Collections.Generic;
using Rhino.Geometry;
using SawapanStatica;

namespace SawapanStatRhino
{
    /// <summary>
    /// The 2D topology model in Rhino terms: built from curve regions, with results as meshes,
    /// curves and lines.
    /// </summary>
    public class RStatSystem2D : StatSystem2D
    {
        /// <summary>The design domain: solid boundaries and voids.</summary>
        public List<RStatBoundary2D> Boundaries { get; } = new List<RStatBoundary2D>();

        /// <summary>Density, load and support regions, applied by UpdatePropertiesFromRegions.</summary>
        public List<RstatRegion2D> Regions { get; } = new List<RstatRegion2D>();

        /// <summary>Adds a boundary to Boundaries, any other region to Regions.</summary>
        public void AddRegion(RstatRegion2D region)
        {
            if (region is RStatBoundary2D) Boundaries.Add((RStatBoundary2D)region);
            else Regions.Add(region);
        }

        public void ClearRegions()
        {
            Regions.Clear();
        }

        public void ClearBoundaries()
        {
            Boundaries.Clear();
        }

        /// <summary>
        /// Builds the grid over the boundaries, less the voids, with xResolution square cells
        /// along X: sets ElementSize and ResolutionX and fills Nodes and Quads.
        /// </summary>
        public void BuildSystem(int xResolution)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Applies the regions to the grid afresh: densities (and IsDensityFixed), supports,
        /// prescribed displacements and loads.
        /// </summary>
        public void UpdatePropertiesFromRegions()
        {
            throw new NotImplementedException();
        }

        /// <summary>The cells as a mesh coloured by mode, nodes moved by deflection × u.</summary>
        public Mesh GetColoredMesh(double deflection, MESHCOLORMODE mode)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Traces a stress line from seed along the first (direction 0) or second (1) principal
        /// direction, in steps of StressLineStep, at most StressLineMaxSteps of them.
        /// </summary>
        public Curve GetStressLine(Point3d seed, int direction)
        {
            throw new NotImplementedException();
        }

        /// <summary>The iso line of the node densities at value iso, as separate segments.</summary>
        public List<Line> GetContour(double iso)
        {
            throw new NotImplementedException();
        }

        /// <summary>Opens the window whose progress bar the optimisation advances.</summary>
        public override void ApplyLoadCase(RStatLoadCase loadCase, bool keepExisting)
        {
            throw new NotImplementedException();
        }

        public void LaunhProgressWindow()
        {
            throw new NotImplementedException();
        }
    }
}
