using System;
using System.Collections.Generic;
using Rhino.Geometry;
using SawapanStatica;

namespace SawapanStatRhino
{
    /// <summary>
    /// The frame and shell model as the components use it: built by PreSystemModel.Proccess,
    /// solved in place by SolveSystem or Optimization for the load case CurrentLoadCase, and
    /// drawn as Rhino meshes and lines.
    /// </summary>
    public partial class RStatSystem : StatSystem
    {
        public List<RStatLoadCase> LoadCases = new List<RStatLoadCase>();

        /// <summary>Index into LoadCases of the case that SolveSystem uses.</summary>
        public int CurrentLoadCase;

        /// <summary>Removes nodes, elements, load cases and results.</summary>
        public override void Clear()
        {
            base.Clear();
            LoadCases.Clear();
            CurrentLoadCase = 0;
        }

        /// <summary>Solves the linear static system for CurrentLoadCase and fills all results.</summary>
        public void SolveSystem()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Size optimisation: quadIterations and beamIterations steps that update the stiffness
        /// multipliers towards the target share and penalisation, then a final solve.
        /// </summary>
        public void Optimization(int quadIterations, int beamIterations, bool allLoadCases, double beamTarget, double quadTarget, double beamPenalty, double quadPenalty)
        {
            throw new NotImplementedException();
        }

        /// <summary>Opens the progress window that Optimization advances.</summary>
        public void LaunhProgressWindow()
        {
            throw new NotImplementedException();
        }

        /// <summary>Shell mesh displaced by deflectionScale × u and coloured by mode at a layer (-1..1).</summary>
        public Mesh GetColoredMesh(double deflectionScale, MESHCOLORMODE mode, double plane, RLegendData legend, bool showThickness)
        {
            throw new NotImplementedException();
        }

        /// <summary>Section solids of the beams coloured by mode; curves receives the deflected, subdivided axes.</summary>
        public Mesh GetBeamDetailedMeshes(ref List<Polyline> curves, double deflectionScale, double inflation, double subdivisionLength, FRAMECOLORMODE mode, bool optScale, RLegendData legend)
        {
            throw new NotImplementedException();
        }

        /// <summary>Uncoloured section solids of the beams, displaced by deflectionScale × u.</summary>
        public Mesh GetBeamMeshes(double deflectionScale)
        {
            throw new NotImplementedException();
        }

        /// <summary>Appends one straight line per beam between its displaced end nodes.</summary>
        public void GetBeamDeflectedAxes(List<Line> curves, double deflectionScale)
        {
            foreach (StatBeam b in Beams)
            {
                curves.Add(new Line((b.Node0.p + b.Node0.u * deflectionScale).ToPoint3d(), (b.Node1.p + b.Node1.u * deflectionScale).ToPoint3d()));
            }
        }
    }
}
