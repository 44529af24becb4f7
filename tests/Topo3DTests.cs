using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using SawapanStatica;
using SawapanStatRhino;
using Xunit;
using M = SawapanStatica.StatSystem3D.MESHCOLORMODE;

namespace Millipede.Tests
{
    public class Topo3DTests
    {
        /// <summary>
        /// Corners as (x0, y0, z0, x1, y1, z1).
        /// </summary>
        static GH_Brep Box(params double[] c) => new GH_Brep(Brep.CreateFromBox(new BoundingBox(c[0], c[1], c[2], c[3], c[4], c[5])));

        static T C<T>(GH_Document d, params object[] ins) where T : GH_Component, new()
        {
            var c = new T();
            d.AddObject(c, false);
            for (int i = 0; i < ins.Length; i++)
                if (ins[i] is IGH_Param[] ps) foreach (var p in ps) c.Params.Input[i].AddSource(p);
                else if (ins[i] is IGH_Param p) c.Params.Input[i].AddSource(p);
                else if (ins[i] != null) c.Params.Input[i].SetPersistentData(ins[i]);
            return c;
        }

        static IGH_Param O(GH_Component c) => c.Params.Output[0];
        static object[] V(GH_Component c, int i = 0) => Run.Values(c.Params.Output[i]);
        static RStatSystem3D Fe(GH_Component c) => (RStatSystem3D)V(c)[0];
        static C_vector Load(RStatSystem3D fe) => fe.Nodes.Values.Aggregate(new C_vector(), (a, n) => a + n.AppliedLoad);
        static IGH_Param Sup(GH_Document d, GH_Brep b, int t, bool am = true) => O(C<MillC_Topo3DRegionSupport>(d, b, t, am));
        static IGH_Param Load(GH_Document d, GH_Brep b, double x, double y, double z) => O(C<MillC_Topo3DRegionLoad>(d, b, new Vector3d(x, y, z)));

        static MillC_Topo3DSolver Solver(GH_Document d, GH_Brep solid, int xres, object[] set, params IGH_Param[] regions)
        {
            var m = C<MillC_Topostruct3D>(d, regions.Append(O(C<MillC_Topo3DRegionBoundary>(d, solid))).ToArray(), xres);
            var s = C<MillC_Topo3DSolver>(d, O(m), null, 0);
            // A null set makes set?.Length null, so the comparison is false and nothing is set.
            for (int i = 0; i < set?.Length; i += 2) s.Params.Input[(int)set[i]].SetPersistentData(set[i + 1]);
            d.NewSolution(false);
            return s;
        }

        /// <summary>2 x .5 x 1, cells .25, held at x = 0, last layer solid, pulled down 125 N; a 2 x 2 cell hole.</summary>
        static MillC_Topo3DSolver Cantilever(GH_Document d) => Solver(d, Box(0, 0, 0, 2, .5, 1), 8, null, Sup(d, Box(-.01, -1, -1, .01, 1, 2), 63),
            Load(d, Box(1.8, -1, -1, 2.1, 1, 2), 0, 0, -1000), O(C<MillC_Topo3DRegionDensity>(d, Box(1.8, -1, -1, 2.1, 1, 2), 1.0)), O(C<MillC_Topo3DRegionBoundary>(d, Box(.75, -1, .25, 1.25, 1, .75), true)));

        static void Click(GH_Component c, int b)
        {
            var r = c.Attributes.Bounds;
            // The same 13 spacing as in 2D; b = 5 is at Bottom - 6.
            c.Attributes.RespondToMouseDown(new GH_Canvas(), new GH_CanvasMouseEvent(new PointF(r.X + 9, r.Bottom - 6 - 13 * (5 - b)), MouseButtons.Left));
        }

        static void Pick(GH_Component c, M mode)
        {
            var m = new ContextMenuStrip();
            c.AppendMenuItems(m);
            var e = new ToolStripItemClickedEventArgs(m.Items.Cast<ToolStripItem>().First(i => Equals(i.Tag, mode)));
            typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(m, new object[] { e });
        }

        [Fact]
        public void CantileverOptimisesAndItsMeshesAreClosed()
        {
            var d = new GH_Document();
            var s = Cantilever(d);
            var model = d.Objects.OfType<MillC_Topostruct3D>().First();
            var fe = Fe(s);
            // 64 - 8 hole cells = 56 centres.
            Assert.Equal(new object[] { 56, .25, -125.0 }, new[] { V(model, 1).Length, V(model, 2)[0], Math.Round(Load(fe).z, 9) });
            var dp = new Rhino.Display.DisplayPipeline();
            model.DrawViewportWires(new GH_PreviewArgs(dp));
            Assert.Equal(new[] { 45, 30 }, new[] { Color.Red, Color.DodgerBlue }.Select(k => dp.Drawn.Count(i => i.Color == k)));

            double c0 = fe.Nodes.Values.Sum(n => n.AppliedLoad * n.u);
            s.Params.Input[2].SetPersistentData(6);
            s.ExpireSolution(true);
            Assert.True(fe.Nodes.Values.Sum(n => n.AppliedLoad * n.u) < c0);
            Assert.Equal(0.4, fe.Cubes.Values.Average(c => c.Density), 6);
            var iso = C<MillC_Topo3DResultsIsoMesh>(d, O(s));
            var mesh = C<MillC_Topo3DResultsMesh>(d, O(s));
            d.NewSolution(false);
            // Both closed; 112 block faces, less 8 at the hole's mouths, plus 16 lining it; red where densest.
            foreach (Mesh m in new[] { V(iso)[0], V(mesh)[0] }) Assert.DoesNotContain(true, m.GetNakedEdgePointStatus().Append(m.Faces.Count < 50));
            Assert.Equal(120, ((Mesh)V(mesh)[0]).Faces.Count);
            Pick(mesh, M.DENSITY);
            var r = (Mesh)V(mesh)[0];
            // The free end, x = 2, lies in the layer held at density 1.
            Assert.Equal(Color.Red.ToArgb(), r.VertexColors[r.Vertices.ToList().FindIndex(v => v.X == 2)].ToArgb());
            // The iso skin half a cell past the free end takes the value of its nodes there, the densest.
            Pick(iso, M.DENSITY);
            var skin = (Mesh)V(iso)[0];
            // 2.125 = 2 + half of a 0.25 cell.
            Assert.Equal(255, skin.Vertices.ToList().Zip(skin.VertexColors, (v, c) => v.X == 2.125 ? c.R : 0).Max());
            iso.Params.Input[2].SetPersistentData(2.0);
            Pick(iso, M.DISPLACEMENT);
            Assert.Equal(0, ((Mesh)V(iso)[0]).Faces.Count);
            var k = new GH_Chunk("c");
            iso.Write(k);
            var i2 = Run.Solved(d, new MillC_Topo3DResultsIsoMesh());
            i2.Read(k);
            Assert.Equal(M.DISPLACEMENT, i2.ColorMode);
        }

        [Fact]
        public void BarCarriesFOverA()
        {
            // 1 x .25 x .25 bar, cells .125, free to contract; 7812.5 N along X in its last layer.
            var d = new GH_Document();
            var s = Solver(d, Box(0, 0, 0, 1, .25, .25), 8, new object[] { 5, 1.0 }, Sup(d, Box(-.01, -1, -1, .01, 1, 1), 1),
                Sup(d, Box(-.01, -.01, -.01, .01, .01, .01), 7), Sup(d, Box(-.01, .24, -.01, .01, .26, .01), 4), Load(d, Box(.875, -1, -1, 1.1, 1, 1), 1e6, 0, 0));
            var cells = C<MillC_Topo3DResultsCells>(d, O(s));
            var lines = C<MillC_Topo3DResultsStressLines>(d, O(s), new Point3d(.5, .125, .125));
            var iso = C<MillC_Topo3DResultsIsoMesh>(d, O(s), 1e4);
            var nodes = Run.Solved(d, C<MillC_Topo3DResultsNodes>(d, O(s)));
            // F / A = 125000 Pa, half at the loaded layer's centres; u(L) = F (L - h/2) / EA.
            var pt = V(nodes).Cast<Point3d>().ToList();
            var u = V(nodes, 1).Cast<Vector3d>();
            // A = 0.0625, so F / A = 125000 Pa.
            Assert.All(V(cells).Cast<Plane>().Zip(V(cells, 1).Cast<Vector3d>(), (p, v) => v.X / (p.Origin.X < .875 ? 125000 : 62500)), r => Assert.InRange(r, .999, 1.001));
            // 7812.5 x (1 - 0.0625) / (210e9 x 0.0625) = 5.580e-7.
            Assert.InRange(u.Where((v, i) => pt[i].X == 1).Average(v => v.X) / 5.580e-7, .99, 1.01);
            // The iso skin half a cell past the end moves with the end: 1.0625 + D u.
            Assert.Equal(1.0625 + 1e4 * u.Where((v, i) => pt[i].X == 1).Max(v => v.X), ((Mesh)V(iso)[0]).GetBoundingBox(true).Max.X, 6);
            var l = ((PolylineCurve)V(lines)[0]).ToPolyline();
            Assert.Equal(0, l.Min(p => p.X), 3);
            Assert.InRange(l.Max(p => p.X), .9375, 1);
            Assert.All(new[] { 1, 2 }, k => Assert.Single(V(lines, k)));

            // Periodic X ties the pulled end to the held one; a seed outside gives no line.
            s.Params.Input[9].SetPersistentData(true);
            lines.Params.Input[1].SetPersistentData(new Point3d(2, 0, 0));
            s.ExpireSolution(true);
            Assert.Equal(0, V(nodes, 1).Cast<Vector3d>().Where((v, i) => pt[i].X == 1).Sum(v => Math.Abs(v.X)));
            Assert.Empty(V(lines));
        }

        [Fact]
        public void LoadCasesSelfWeightErrors()
        {
            var d = new GH_Document();
            var lb = Box(.7, -1, .7, 1.1, 1, 1.1);
            var a = C<MillC_LoadCase>(d, Load(d, lb, 0, 0, -1000));
            var b = C<MillC_LoadCase>(d, Load(d, lb, 0, 2000, 0));
            var s = Solver(d, Box(0, 0, 0, 1, .25, 1), 4, new object[] { 5, 1.0 }, Sup(d, Box(-1, -1, -.01, 2, 1, .01), 63), O(a), O(b));
            var fe = Fe(s);
            // The load region holds one 0.25 cell centre. 1000 x 0.015625 = 15.625 comes from the
            // first case only.
            Assert.Equal(new[] { 2, 0, -15.625 }, new[] { fe.LoadCases.Count, Load(fe).y, Load(fe).z });
            s.Params.Input[12].SetPersistentData(1);
            s.Params.Input[13].SetPersistentData(false);
            s.ExpireSolution(true);
            // Input 12 = 1 picks the second case: 2000 x 0.015625 = 31.25.
            Assert.Equal(new[] { 31.25, 0 }, new[] { Load(fe).y, Load(fe).z });

            // Self weight alone, case factor 2 (a point element is skipped): top u_z near 2 rho g L^2 / 2E.
            var col = Fe(Solver(d, Box(0, 0, 0, .25, .25, 1), 2, new object[] { 5, 1.0, 1, 1.0 }, Sup(d, Box(-1, -1, -.01, 1, 1, .01), 63), O(C<MillC_LoadCase>(d, new Point3d(), 2.0))));
            // Factor 2 over 2E gives rho g L² / E, with L = 1.
            Assert.InRange(col.Nodes.Values.Where(n => n.p.z == 1).Average(n => n.u.z) / (-7850 * RStatSystem.Gravity / 210e9), .97, 1.01);

            // No supports: an error; a later replacing support sets Y alone.
            Assert.Contains(Solver(d, Box(0, 0, 0, 1, 1, 1), 2, null).RuntimeMessages(GH_RuntimeMessageLevel.Error), e => e.Contains("no supports"));
            fe = Fe(Solver(d, Box(0, 0, 0, 1, 1, 1), 2, null, Sup(d, Box(-1, -1, -.01, 2, 2, .01), 63), Sup(d, Box(-1, -1, -.01, .01, 2, .01), 2, false)));
            // Cells of 0.5 give 3 x 3 base nodes. The three at x = 0 take 2 alone; the rest show
            // 63 as 7.
            Assert.Equal(new[] { 2, 2, 2, 7, 7, 7, 7, 7, 7 }, fe.Nodes.Values.Where(n => n.p.z == 0).Select(n => (int)n.SupportType).OrderBy(x => x));

            // Two resolutions, two models of their own.
            var two = C<MillC_Topostruct3D>(d, O(C<MillC_Topo3DRegionBoundary>(d, Box(0, 0, 0, 2, .5, .5))));
            two.Params.Input[1].SetPersistentData(4, 8);
            d.NewSolution(false);
            // Cells of 0.5 give 4 x 1 x 1; cells of 0.25 give 8 x 2 x 2.
            Assert.Equal(new[] { 4, 32 }, V(two).Select(f => ((RStatSystem3D)f).Cubes.Count));
        }

        [Fact]
        public void SolverButtons()
        {
            var d = new GH_Document();
            var s = Cantilever(d);
            var fe = Fe(s);
            var cs = fe.Cubes.Values;
            s.Params.Input[2].SetPersistentData(2);
            s.Params.Input[8].SetPersistentData(0.3);
            Click(s, 0);
            double lo = cs.Min(c => c.Density);
            Assert.True(lo < .3);
            Click(s, 3);
            Assert.True(cs.Min(c => c.Density) > lo);
            int n = cs.Count(c => c.Density >= 0.3);
            Click(s, 4);
            // Delete keeps exactly the cubes at or above the 0.3 on input 8.
            Assert.Equal(n, cs.Count);
            Click(s, 5);
            // Each cube splits into 8, and the load stays -125.
            Assert.Equal(new[] { 8 * n, .125, -125 }, new[] { cs.Count, fe.ElementSize, Math.Round(Load(fe).z, 9) });
            Assert.All(fe.Nodes.Values, p => Assert.Equal(p.p.x == 0 ? (SUPPORTTYPES)7 : 0, p.SupportType));
            Click(s, 2);
            Assert.All(cs, c => Assert.Equal(c.IsDensityFixed ? 1 : .4, c.Density));
            double u = fe.MaxDeflection;
            // Zeroed so that Analyze must recompute it.
            fe.MaxDeflection = 0;
            Click(s, 1);
            Assert.Equal(u, V(s, 1)[0]);
            Assert.True(u > 0);
            // Reset takes one initial density per cube; a fixed cube's entry goes unused.
            s.Params.Input[6].SetPersistentData(cs.Select((c, i) => (object)(i % 7 / 10.0 + .1)).ToArray());
            Click(s, 2);
            Assert.Equal(cs.Select((c, i) => c.IsDensityFixed ? 1 : i % 7 / 10.0 + .1), cs.Select(c => c.Density));
        }
    }
}
