using System;
using System.Collections.Generic;
using Rhino.Geometry;
using SawapanStatica;

namespace SawapanStatRhino
{
    /// <summary>
    /// The 3D topology model in Rhino terms: built from polysurface regions, with results as
    /// meshes and curves.
    /// </summary>
    public class RStatSystem3D : StatSystem3D
    {
        /// <summary>The design domain: solid boundaries and voids.</summary>
        public List<RStatBoundary3D> Boundaries { get; } = new List<RStatBoundary3D>();

        /// <summary>Density, load and support regions, applied by UpdatePropertiesFromRegions.</summary>
        public List<RstatRegion3D> Regions { get; } = new List<RstatRegion3D>();

        /// <summary>Adds a boundary to Boundaries, any other region to Regions.</summary>
        public void AddRegion(RstatRegion3D region)
        {
            if (region is RStatBoundary3D) Boundaries.Add((RStatBoundary3D)region);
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
        /// Builds the grid over the boundaries, less the voids, with xResolution cubic cells along
        /// X: sets ElementSize and ResolutionX and fills Nodes and Cubes.
        /// </summary>
        public void BuildSystem(int xResolution)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Applies the regions to the grid afresh: densities (and IsDensityFixed), supports and loads.
        /// </summary>
        public void UpdatePropertiesFromRegions()
        {
            throw new NotImplementedException();
        }

        /// <summary>The outer faces of the cells as a mesh coloured by mode, nodes moved by deflection × u.</summary>
        public Mesh GetColoredMesh(double deflection, MESHCOLORMODE mode)
        {
            throw new NotImplementedException();
        }

        /// <summary>The iso surface of the node densities at value iso, moved by deflection × u and coloured by mode.</summary>
        public Mesh GetColorContour(double iso, double deflection, MESHCOLORMODE mode)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Traces a stress line from seed along principal direction 0, 1 or 2 (as in
        /// PrincipalStressSystem), in steps of length step, at most maxSteps of them.
        /// </summary>
        public Curve GetStressLine(Point3d seed, int direction, double step, int maxSteps)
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
