/*
 * Drives the 2D topology optimisation from regions to results: region components mark the domain,
 * supports, loads and fixed densities, MillC_Topostruct2D builds the model, MillC_Topo2DSolver
 * analyses and steps it, and result components read nodes, cells, lines and meshes. C adds a
 * component to the shared document and fills its inputs by position; S assembles a model and
 * solver around given regions and solves; Click presses a solver button by its offset from the
 * capsule bottom. Checks read the RStatSystem2D the solver outputs and compare rounded sums of
 * loads, displacements and densities with values traced by hand.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Rhino.Geometry;
using SawapanStatica;
using SawapanStatRhino;
using Xunit;

namespace Millipede.Tests
{
    public class Topo2DTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with an empty document.
        /// </summary>
        readonly GH_Document d = new GH_Document();
        /// <summary>
        /// x runs x0, x1, x1, x0, x0, and y is y0 at indices 0, 1 and 4 and y1 at 2 and 3, so Q(0,
        /// 0, 2, 1) goes (0,0), (2,0), (2,1), (0,1), (0,0).
        /// </summary>
        static Curve Q(double x0, double y0, double x1, double y1) => new PolylineCurve(new[] { x0, x1, x1, x0, x0 }.Select((x, i) => new Point3d(x, i % 4 < 2 ? y0 : y1, 0)));
        /// <summary>
        /// Rounding to nine places lets computed and expected arrays compare exactly.
        /// </summary>
        static double[] R(params double[] v) => v.Select(x => Math.Round(x, 9)).ToArray();

        T C<T>(params object[] ins) where T : GH_Component, new()
        {
            var c = new T();
            d.AddObject(c, false);
            for (int i = 0; i < ins.Length; i++)
            {
                // An object[] gives several items; if all are parameters they are wired as
                // sources, otherwise set as data. A null entry, or an empty array, leaves the
                // input as it is.
                var v = ins[i] as object[] ?? new[] { ins[i] };
                if (v.All(x => x is IGH_Param)) foreach (IGH_Param p in v) c.Params.Input[i].AddSource(p);
                else if (ins[i] != null) c.Params.Input[i].SetPersistentData(v);
            }
            return c;
        }

        static IGH_Param Out(GH_Component c) => c.Params.Output[0];
        /// <summary>
        /// A null u is skipped by C, so input 3 keeps its default.
        /// </summary>
        IGH_Param Sup(Curve r, int type, bool amend = true, Vector3d? u = null) => Out(C<MillC_Topo2DRegionSupport>(r, type, amend, u));
        IGH_Param Load(Curve r, double fx, double fy) => Out(C<MillC_Topo2DRegionLoad>(r, new Vector3d(fx, fy, 0)));
        /// <summary>
        /// A strip round the left edge x = 0, reaching y = 3.1.
        /// </summary>
        IGH_Param Left() => Sup(Q(-.1, -.1, .1, 3.1), 3);
        IGH_Param Case(IGH_Param load) => Out(C<MillC_LoadCase>(load));

        /// <summary>A solver on a w × h domain of xres cells along X; set: (input, value) pairs.</summary>
        GH_Component S(double w, double h, int xres, object[] set, params IGH_Param[] regions)
        {
            // The boundary goes after the other regions into model input 0, and xres into input 1.
            var m = C<MillC_Topostruct2D>(regions.Concat(new[] { Out(C<MillC_Topo2DRegionBoundary>(Q(0, 0, w, h))) }).ToArray(), xres);
            // Solver input 1 is left alone and input 2 starts at 0; the set pairs are applied
            // afterwards and may replace it.
            var s = C<MillC_Topo2DSolver>(Out(m), null, 0);
            for (int i = 0; i < set.Length; i += 2) s.Params.Input[(int)set[i]].SetPersistentData(set[i + 1] as object[] ?? new[] { set[i + 1] });
            d.NewSolution(false);
            return s;
        }

        static object[] V(GH_Component c, int k = 0) => Run.Values(c.Params.Output[k]);
        static RStatSystem2D Fe(GH_Component c) => (RStatSystem2D)V(c)[0];
        /// <summary>
        /// Sum of F · u over all nodes.
        /// </summary>
        static double Compliance(RStatSystem2D fe) => fe.Nodes.Values.Sum(n => n.AppliedLoad.x * n.u.x + n.AppliedLoad.y * n.u.y);
        static double[] Loads(RStatSystem2D fe) => R(fe.Nodes.Values.Sum(n => n.AppliedLoad.x), fe.Nodes.Values.Sum(n => n.AppliedLoad.y));

        /// <summary>Step, Analyze, Reset, Smooth, Delete, Subdivide: 0..5.</summary>
        static void Click(GH_Component c, int k) => c.Attributes.RespondToMouseDown(new GH_Canvas(), new GH_CanvasMouseEvent(new PointF(c.Attributes.Bounds.X + 9, c.Attributes.Bounds.Bottom - 71 + 13 * k), MouseButtons.Left));

        /// <summary>4 × 1 unit cells, density 1: left edge fixed in X, foot in Y; right edge pulled 0.01 in X.</summary>
        GH_Component Bar() => S(4, 1, 4, new object[] { 5, 1.0 }, Sup(Q(-.1, -.1, .1, 1.1), 1, false), Sup(Q(-.1, -.1, .1, .1), 2),
            Sup(Q(3.9, -.1, 4.1, 1.1), 1, false, new Vector3d(0.01, 0, 0)));

        [Fact]
        public void BarStressInCellsNodesAndStressLines()
        {
            var s = Bar();
            // The node at (0, 0) carries 3, the edge's 1 together with the foot's 2; (0, 1) keeps
            // the edge's 1.
            Assert.Equal(new[] { 3, 1 }, Fe(s).Nodes.Values.Where(n => n.p.x == 0).Select(n => (int)n.SupportType));
            var cells = C<MillC_Topo2DResultsQuads>(Out(s));
            var nodes = C<MillC_Topo2DResultsNodes>(Out(s));
            var lines = C<MillC_Topo2DResultsStressLines>(Out(s), new Point3d(2, 0.5, 0));
            d.NewSolution(false);
            var u = (Vector3d)V(nodes, 1).Last();
            // σ = E ε = 210e9 × 0.0025; -0.3 ε across.
            Assert.All(V(cells, 2), v => Assert.Equal(5.25e8, (double)v, 0));
            // The strain of 0.0025 times 0.3 across the unit height gives −0.00075 at the
            // top-right node, and solver output 1 is the length of that displacement.
            Assert.Equal(R(0.01, -0.00075, Math.Sqrt(0.01 * 0.01 + 0.00075 * 0.00075)), R(u.X, u.Y, (double)V(s, 1)[0]));
            var c = lines.Params.Output.Select(o => (Curve)Run.Values(o)[0]).ToArray();
            // The stress lines through (2, 0.5) span the full length, x = 0 to 4, and the full
            // height, y = 0 to 1.
            Assert.Equal(new[] { 0.0, 4, 0, 1 }, new[] { c[0].PointAtStart.X, c[0].PointAtEnd.X, c[1].PointAtStart.Y, c[1].PointAtEnd.Y });
        }

        [Fact]
        public void CantileverStepSubdivideAnalyzeReset()
        {
            // 12 cells along a length of 2 gives cells of 1/6, so 12 × 6 = 72 cells.
            var s = S(2, 1, 12, new object[0], Sup(Q(-.1, -.1, .1, 1.1), 63), Load(Q(1.85, .4, 2.1, .6), 0, -1000));
            var m = d.Objects.OfType<MillC_Topostruct2D>().Single();
            var cp = V(m, 1);
            Assert.Equal(new object[] { 72, new Point3d(1 / 12.0, 1 / 12.0, 0), 1 / 6.0 }, new[] { cp.Length, cp[0], V(m, 2)[0] });
            var fe = Fe(s);
            // The total matches two loaded cells of 1/36 at −1000 per area: their centres x =
            // 23/12 and y = 5/12, 7/12 lie in the load region.
            Assert.Equal(R(0, -2000 / 36.0), Loads(fe));
            // Two resolutions, two models of their own.
            var two = C<MillC_Topostruct2D>(Out(C<MillC_Topo2DRegionBoundary>(Q(0, 0, 4, 1))), new object[] { 4, 8 });
            d.NewSolution(false);
            // Resolution 4 gives 4 × 1 cells and resolution 8 gives 8 × 2.
            Assert.Equal(new[] { 4, 16 }, V(two).Select(f => ((RStatSystem2D)f).Quads.Count));
            var dp = new Rhino.Display.DisplayPipeline();
            m.DrawViewportWires(new GH_PreviewArgs(dp));
            Assert.Equal(new[] { 6, 14 }, new[] { Color.DodgerBlue, Color.Red }.Select(c => dp.Drawn.Count(i => i.Color == c)));
            double c0 = Compliance(fe);
            s.Params.Input[2].SetPersistentData(25);
            // Click presses button k at 9 px in and 71 − 13k px above the bottom; 0 is Step, run
            // with input 2 at 25.
            Click(s, 0);
            // The average density must stay at 0.4 while compliance drops below 0.3 of the start
            // and fewer than 15 cells stay between 0.2 and 0.8.
            Assert.Equal(0.4, fe.Quads.Values.Average(q => q.Density), 2);
            Assert.True(Compliance(fe) < 0.3 * c0);
            Assert.True(fe.Quads.Values.Count(q => q.Density > 0.2 && q.Density < 0.8) < 15);
            // Subdividing halves the cells to 1/12, giving 24 × 12 = 288 cells; the left strip up
            // to x = 0.1 now holds two node columns, 2 × 13 = 26 supported nodes.
            Click(s, 5);
            // Ids 0..324; four loaded cells of 1/144 m².
            Assert.Equal(R(288, 1 / 12.0, 24, 324, -1000 / 36.0, 26, 0.4), R(fe.Quads.Count, fe.ElementSize, fe.ResolutionX, fe.Nodes.Values.Last().id,
                Loads(fe)[1], fe.Nodes.Values.Count(n => n.SupportType != 0), Math.Round(fe.Quads.Values.Average(q => q.Density), 6)));
            // Analyze must move every unsupported node.
            Click(s, 1);
            Assert.All(fe.Nodes.Values.Where(n => n.SupportType == 0), n => Assert.True(n.u.LengthSquared > 0));
            // Reset must set every density back to 0.4.
            Click(s, 2);
            Assert.All(fe.Quads.Values, q => Assert.Equal(0.4, q.Density));
        }

        [Fact]
        public void MeshColoursByMenuMode()
        {
            // Node (4, 1) moved by (0.01, −0.00075) is expected at 4 + 10 × 0.01 = 4.1 and 1 − 10
            // × 0.00075 = 0.9925, matching input 1 at 10.
            var mc = C<MillC_Topo2DResultsMesh>(Out(Bar()), 10.0);
            var menu = new ContextMenuStrip();
            mc.AppendMenuItems(menu);
            var item = menu.Items.Cast<ToolStripItem>().First(i => Equals(i.Tag, StatSystem2D.MESHCOLORMODE.DISPLACEMENT));
            // The strip's non-public OnItemClicked is raised with the displacement item.
            typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(menu, new[] { new ToolStripItemClickedEventArgs(item) });
            var m = (Mesh)V(mc)[0];
            // Vertex 14: node (4, 1), largest u.
            Assert.Equal(new object[] { new Point3f(4.1f, 0.9925f, 0), Color.FromArgb(255, 0, 0), Color.FromArgb(0, 0, 255) }, new object[] { m.Vertices[14], m.VertexColors[14], m.VertexColors[0] });
        }

        [Fact]
        public void DensitiesContourPeriodicSmoothDelete()
        {
            // Input 6 gives three densities for four cells and input 9 is on; the contour and a
            // solver with no model must both come out empty.
            var s = S(4, 1, 4, new object[] { 6, new object[] { 1.0, 1.0, 0.001 }, 9, true }, Left());
            var iso = C<MillC_Topo2DResultsContours>(Out(s), null, 0.75);
            var noModel = C<MillC_Topo2DSolver>(Left());
            d.NewSolution(false);
            Assert.Empty(V(iso).Concat(V(noModel)));
            // Four densities now: 1, 1, 0.001, 0.001.
            s.Params.Input[6].SetPersistentData(1.0, 1.0, 0.001, 0.001);
            s.ExpireSolution(true);
            var l = (Line)V(iso).Single();
            // The expected x interpolates between 1 at x = 1 and 0.5005, the mean of cells 1 and
            // 2, at x = 2, so 0.75 falls at 1 + 0.25/0.4995 on a vertical line of height 1.
            Assert.Equal(R(1 + 0.25 / 0.4995, 1), R(l.From.X, Math.Abs(l.To.Y - l.From.Y)));
            var fe = Fe(s);
            // Smooth: cell 0, with cell 3 as its periodic neighbour, gets (1.5 × 1 + 0.5 × 1 + 0.5
            // × 0.001)/2.5 = 0.8002, and cell 2 gets (1.5 × 0.001 + 0.5 × 1 + 0.5 × 0.001)/2.5 =
            // 0.2008.
            Click(s, 3);
            // Weights 1.5 self, 0.5 sides; PeriodicX joins cells 0 and 3.
            Assert.Equal(R(0.8002, 0.8002, 0.2008, 0.2008), R(fe.Quads.Values.Select(q => q.Density).ToArray()));
            // Delete must leave the two dense cells, with 3 × 2 nodes numbered 0..5, two of them
            // supported.
            Click(s, 4);
            Assert.Equal(new[] { 2, 6, 5, 2 }, new[] { fe.Quads.Count, fe.Nodes.Count, fe.Nodes.Values.Last().id, fe.Nodes.Values.Count(n => n.SupportType != 0) });
        }

        [Fact]
        public void VoidDensityLoadCasesAndSelfWeight()
        {
            // 3 × 3 cells with a void in the middle, a density region on the bottom-right cell,
            // the left support and a load on the top-right cell.
            var fe = Fe(S(3, 3, 3, new object[] { 2, 3 }, Out(C<MillC_Topo2DRegionBoundary>(Q(1, 1, 2, 2), true)), Out(C<MillC_Topo2DRegionDensity>(Q(2, 0, 3, 1), 5.0)), Left(), Load(Q(2, 2, 3, 3), 0, -1)));
            var q = fe.Quads.Values.Single(c => c.IsDensityFixed);
            // Eight cells round the hole; density 5 clamped to 1, kept.
            Assert.Equal(new[] { 8, 16, 2.5, 0.5, 1 }, new[] { fe.Quads.Count, fe.Nodes.Count, q.CentrePoint.x, q.CentrePoint.y, q.Density });
            // One initial density per cell; the fixed cell's entry goes unused.
            var given = S(4, 1, 4, new object[] { 2, -1, 6, new object[] { .9, .8, .7, .6 } }, Out(C<MillC_Topo2DRegionDensity>(Q(-.1, -.1, 1, 1.1), 1.0)), Left());
            // Input 6 gives .9, .8, .7, .6, but the first cell, under a density region of 1, must
            // keep 1.
            Assert.Equal(new[] { 1, .8, .7, .6 }, Fe(given).Quads.Values.Select(c => c.Density));
            Curve r = Q(.9, 0, 2.1, 1);
            // Two cells, one plain load of −100 in Y and two load cases, with input 11 at 5.
            var s = S(2, 1, 2, new object[] { 11, 5 }, Load(r, 0, -100), Case(Load(r, 100, 0)), Case(Load(r, 0, -300)), Left());
            // (0, −400) is the plain −100 plus the second case's −300.
            Assert.Equal(R(0, -400), Loads(Fe(s)));
            s.Params.Input[11].SetPersistentData(0);
            s.ExpireSolution(true);
            // With input 11 at 0 the totals are the plain −100 plus the first case's 100 in X.
            Assert.Equal(R(100, -100), Loads(Fe(s)));
            var sw = S(2, 2, 2, new object[] { 5, 1.0, 1, 0.5 }, Left());
            var area = S(2, 2, 2, new object[] { 5, 1.0 }, Left(), Load(Q(-1, -1, 3, 3), 0, -7850 * RStatSystem.Gravity * 0.5));
            // Solver input 1 at 0.5 must deflect exactly like a load of 7850 × g × 0.5 per area
            // over the whole domain.
            Assert.Equal(Fe(area).MaxDeflection, Fe(sw).MaxDeflection, 12);
        }

        [Fact]
        public void CompliantMechanismInvertsOutput()
        {
            var one = S(2, 1, 2, new object[] { 2, 1, 13, true }, Left());
            // With a single load case, input 13 on must give an error about two load cases.
            Assert.Contains("two load cases", string.Join(" ", one.RuntimeMessages(GH_RuntimeMessageLevel.Error)));
            var s = S(2, 1, 8, new object[] { 13, true }, Case(Load(Q(-.1, .3, .3, .7), 1, 0)), Case(Load(Q(1.7, .3, 2.1, .7), -1, 0)),
                Sup(Q(-.1, -.1, .1, .1), 3), Sup(Q(-.1, .9, .1, 1.1), 3));
            // The negated sum of the X displacements of the output-side nodes near x = 2, with y
            // between 0.2 and 0.8.
            Func<double> uout = () => -Fe(s).Nodes.Values.Where(n => n.p.x > 1.7 && n.p.y > .2 && n.p.y < .8).Sum(n => n.u.x);
            // Unoptimised, those nodes move in +X, so the value is negative; after input 2 is set
            // to 20 they must move in −X, against the +X input force.
            Assert.True(uout() < 0);
            s.Params.Input[2].SetPersistentData(20);
            s.ExpireSolution(true);
            Assert.True(uout() > 0);
        }
    }
}
