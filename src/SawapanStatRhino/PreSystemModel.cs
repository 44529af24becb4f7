using System;
using System.Collections.Generic;
using SawapanStatica;

namespace SawapanStatRhino
{
    /// <summary>
    /// Collects the model components of the FEA System component and turns them into an
    /// RStatSystem: curves split and intersected, nodes merged, meshes to quads, regions, supports,
    /// loads and load cases applied.
    /// </summary>
    public class PreSystemModel
    {
        public double CurveSubdivmaxLength = 10000;
        public double CurveSubdivminLength = 0.05;
        public double CurveSubdivTolerance = 0.1;
        public bool IntersectCurves = true;
        public double IntersectionTolerancce = 0.0001;
        public double NodeMergeTolerancce = 0.0001;

        public List<FECurve> Curves = new List<FECurve>();
        public List<FEMesh> Meshes = new List<FEMesh>();
        public List<FeFrameElement> Frames = new List<FeFrameElement>();
        public List<FeShellElement> Shells = new List<FeShellElement>();
        public List<FEPointLoad> PointLoads = new List<FEPointLoad>();
        public List<FEPointSupport> PointSupports = new List<FEPointSupport>();
        public List<FERegionLoad> RegionLoads = new List<FERegionLoad>();
        public List<FERegionMaterial> RegionMaterials = new List<FERegionMaterial>();
        public List<FERegionSupport> RegionSupports = new List<FERegionSupport>();
        public List<RStatLoadCase> LoadCases = new List<RStatLoadCase>();

        /// <summary>Forgets every component added before.</summary>
        public void Clear()
        {
            Curves.Clear();
            Meshes.Clear();
            Frames.Clear();
            Shells.Clear();
            PointLoads.Clear();
            PointSupports.Clear();
            RegionLoads.Clear();
            RegionMaterials.Clear();
            RegionSupports.Clear();
            LoadCases.Clear();
        }

        /// <summary>Adds a model component by its type; returns false for an object of no known type (ignored).</summary>
        public bool Add(object component)
        {
            if (component is FECurve) Curves.Add((FECurve)component);
            else if (component is FEMesh) Meshes.Add((FEMesh)component);
            else if (component is FeFrameElement) Frames.Add((FeFrameElement)component);
            else if (component is FeShellElement) Shells.Add((FeShellElement)component);
            else if (component is FEPointLoad) PointLoads.Add((FEPointLoad)component);
            else if (component is FEPointSupport) PointSupports.Add((FEPointSupport)component);
            else if (component is FERegionLoad) RegionLoads.Add((FERegionLoad)component);
            else if (component is FERegionMaterial) RegionMaterials.Add((FERegionMaterial)component);
            else if (component is FERegionSupport) RegionSupports.Add((FERegionSupport)component);
            else if (component is RStatLoadCase) LoadCases.Add((RStatLoadCase)component);
            else return false;
            return true;
        }

        /// <summary>Builds nodes (ids 0..n-1 in Nodes order), beams, quads and load cases into the cleared system.</summary>
        public void Proccess(RStatSystem system)
        {
            throw new NotImplementedException();
        }
    }
}
