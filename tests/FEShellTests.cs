/*
 * Checks shell and plate elements against known results: a simply supported square plate under
 * pressure and a steel strip pulled along its length. Each test instance owns a document and one
 * stock material. Add places and wires components, Out re-solves the document before reading, and
 * Num casts an output to doubles. Plate and Strip build complete models and return the solver.
 * Results components attach to that solver, and later parts are wired in through Wire, which
 * expires the target so the next read re-solves.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;

namespace Millipede.Tests
{
    public class FEShellTests
    {
        readonly GH_Document doc = new GH_Document();
        /// <summary>
        /// Created in the constructor, so each test gets its own material in its own document.
        /// </summary>
        readonly GH_Component mat;

        public FEShellTests() { mat = Add(new MillC_StockMaterial()); }

        T Add<T>(T c, params object[] ins) where T : GH_Component
        {
            doc.AddObject(c, false);
            for (int i = 0; i < ins.Length; i++)
            {
                if (ins[i] is GH_Component[] s) foreach (var w in s) c.Params.Input[i].AddSource(w.Params.Output[0]);
                else if (ins[i] is GH_Component w) c.Params.Input[i].AddSource(w.Params.Output[0]);
                else if (ins[i] != null) c.Params.Input[i].SetPersistentData(ins[i] as object[] ?? new[] { ins[i] });
            }
            return c;
        }

        /// <summary>
        /// Adds c to input 0 of to and expires to, so the next Out includes it.
        /// </summary>
        void Wire(GH_Component to, GH_Component c) { to.Params.Input[0].AddSource(c.Params.Output[0]); to.ExpireSolution(true); }

        double[] Num(GH_Component c, int i) => Out(c, i).Cast<double>().ToArray();

        object[] Out(GH_Component c, int i = 0) { doc.NewSolution(false); return Run.Values(c.Params.Output[i]); }

        static Point3d P(double x, double y, double z = 0) => new Point3d(x, y, z);

        static Box Bx(double x0, double y0, double x1, double y1) => new Box(new BoundingBox(x0, y0, -1, x1, y1, 1));

        /// <summary>
        /// Builds an a × b rectangle of (n + 1)(m + 1) vertices, numbered row by row.
        /// </summary>
        static Mesh Grid(double a, double b, int n, int m, bool tri = false)
        {
            var g = new Mesh();
            for (int v = 0; v < (n + 1) * (m + 1); v++) g.Vertices.Add(a * (v % (n + 1)) / n, b * (v / (n + 1)) / m, 0);
            // Skips the last vertex of each row, so v is the lower-left corner of each quad of the
            // n × m grid; quads run counter-clockwise.
            for (int v = 0; v < (n + 1) * m; v++) if (v % (n + 1) < n) g.Faces.AddFace(v, v + 1, v + n + 2, v + n + 1);
            // Triangulating gives twice the faces on the same vertices.
            if (tri) g.Faces.ConvertQuadsToTriangles();
            return g;
        }

        /// <summary>Simply supported steel plate, 10 x 10 quads.</summary>
        MillC_FESolver Plate(out GH_Component fea)
        {
            // Thickness 0.01, input 3 unset, pressure −1000 on input 4.
            fea = Add(new MillC_FEASystem(), (object)new GH_Component[] { Add(new MillC_FEMeshes(), Grid(1, 1, 10, 10), mat, 0.01, null, -1000.0),
                Add(new MillC_FERegionSupport(), Bx(-1, -1, 2, 2), 7), Add(new MillC_FERegionSupport(), Bx(.05, .05, .95, .95), 0, false) });
            return Add(new MillC_FESolver(), fea, 0.0);
        }

        /// <summary>Steel strip of 4 Quad Elements (or 8 triangles), pulled.</summary>
        MillC_FESolver Strip(bool mesh = false)
        {
            // Either one meshed 2 × 0.5 grid of 4 × 1 quads split into triangles, or four explicit
            // 0.5 m quads, 0.02 thick; the load box at x ≥ 1.9 holds the two end nodes, 5e4 each,
            // 1e5 in all.
            var parts = (mesh ? new GH_Component[] { Add(new MillC_FEMeshes(), Grid(2, .5, 4, 1, true), mat, 0.02) }
                : Enumerable.Range(0, 4).Select(i => Add<GH_Component>(new MillC_FEExplicitQuads(), P(.5 * i, 0), P(.5 * i + .5, 0), P(.5 * i + .5, .5), P(.5 * i, .5), mat, 0.02)))
                .Concat(new GH_Component[] { Add(new MillC_FERegionSupport(), Bx(-1, -1, .1, 1), 61), Add(new MillC_FEPointSupports(), P(0, 0)), Add(new MillC_FERegionLoad(), Bx(1.9, -1, 3, 1), new Vector3d(5e4, 0, 0)) });
            return Add(new MillC_FESolver(), Add(new MillC_FEASystem(), (object)parts.ToArray()), 0.0);
        }

        [Fact]
        public void PlateUnderPressureDeflectsAsThinPlateTheory()
        {
            var s = Plate(out _);
            var quads = Add(new MillC_FEResultQuads(), s);
            double w = Num(s, 1)[0];
            // Thin-plate coefficient 0.00406 for a square plate: w = 0.00406 q a⁴ / D with D = E
            // t³ / 12(1 − 0.3²); a = 1 and E t³ = 210e9 · 1e-6 = 210e3.
            Assert.Equal(1, w / (0.00406 * 1000 * 12 * 0.91 / 210e3), 2);
            // Self weight 7850 · g · 0.01 for the 1 m² plate; every quad is 0.01 thick.
            Assert.Equal(new[] { 7850 * SawapanStatRhino.RStatSystem.Gravity * 0.01, 0.01, 0.01 }, new[] { Num(s, 2)[0], Num(quads, 1).Min(), Num(quads, 1).Max() }.Select(v => Math.Round(v, 6)));
            double[] top = Num(quads, 4), low = Num(quads, 5);
            // Output 4 is never below output 5; quad 55, touching the centre, has negative output
            // 4 and output 2 below −0.9 w.
            Assert.True(top.Select((a, i) => a - low[i]).Min() >= 0 && top[55] < 0 && Num(quads, 2)[55] < -.9 * w);
            // With −1 on input 1, output 5 at quad 55 turns positive.
            quads.Params.Input[1].SetPersistentData(-1.0);
            quads.ExpireSolution(true);
            Assert.True(Num(quads, 5)[55] > 0);
        }

        [Fact]
        public void StripInTensionCarriesPOverBTAndStressLinesFollowIt()
        {
            var s = Strip();
            var quads = Add(new MillC_FEResultQuads(), s, 0.0);
            // Stress is 1e5 / (0.5 · 0.02) = 1e7 along x with none across, and the first plane's x
            // axis lies along global x.
            Assert.Equal(new[] { 1e7, 0, 1 }, new[] { Num(quads, 4).Min(), Num(quads, 5).Max(), Math.Abs(((Plane)Out(quads)[0]).XAxis.X) }.Select(v => Math.Round(v, 3)));
            // No line from seeds beside or above the strip.
            var lines = Add(new MillC_FEResultStressLines(), s, new object[] { P(1, .25), P(5, 5), P(1, .25, 3) });
            Curve s1 = (Curve)Out(lines).Single(), s2 = (Curve)Out(lines, 1).Single();
            // The first line runs along the strip from (0, 0.25) to (2, 0.25), the second across
            // it from (1, 0) to (1, 0.5).
            Assert.Equal(new[] { 0, .25, 2, .25, 1, 0, 1, .5 }, new[] { s1.PointAtStart, s1.PointAtEnd, s2.PointAtStart, s2.PointAtEnd }.SelectMany(p => new[] { p.X, p.Y }).Select(v => Math.Round(v, 9)));
        }

        [Fact]
        public void MeshVisualisationColoursByModeAndKeepsItsMenuChoice()
        {
            var s = Strip();
            var viz = Add(new MillC_FEVizMeshes(), s, 1000.0);
            var m = (Mesh)Out(viz)[0];
            // Each of the 4 quads keeps its own 4 vertices; 1000 · PL/EA = 1000 · 1e5 · 2 / (210e9
            // · 0.01) ≈ 0.095238.
            Assert.Equal(new[] { 16, 4, 2.095238 /* 2 + 1000 PL/EA */ }, new[] { m.Vertices.Count, m.Faces.Count, Math.Round(m.Vertices.Max(v => v.X), 6) });
            Assert.Equal(new Interval(0, Num(s, 1)[0]), Out(viz, 1)[0]);
            var menu = new ContextMenuStrip();
            viz.AppendMenuItems(menu);
            // Clicking item 5 through ToolStrip.OnItemClicked picks first principal stress, whose
            // range centres on the uniform 1e7.
            typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(menu, new object[] { new ToolStripItemClickedEventArgs(menu.Items[5]) });
            Assert.Equal(1e7, ((Interval)Out(viz, 1)[0]).Mid, 3);
            var k = new GH_Chunk("v");
            var r = new MillC_FEVizMeshes();
            // The chosen mode survives a write and read.
            Assert.True(viz.Write(k) && r.Read(k) && r.ColorMode == SawapanStatica.StatSystem.MESHCOLORMODE.PRINCIPAL_STRESS_1);
            // A slab as thick as the shell, coloured over a given range.
            viz.Params.Input[3].SetPersistentData(new Interval(0, 1.6e7));
            viz.Params.Input[4].SetPersistentData(true);
            viz.ExpireSolution(true);
            m = (Mesh)Out(viz)[0];
            // Each quad becomes a block of 8 vertices and 6 faces, and its top reaches z = 0.01,
            // half of 0.02.
            Assert.Equal(new[] { 32.0, 24, 100 }, new[] { m.Vertices.Count, m.Faces.Count, Math.Round(m.Vertices.Max(v => v.Z) * 1e4) });
            Assert.Equal(new Interval(0, 1.6e7), Out(viz, 2)[0]);
            // 1e7 sits at 0.625 of the range 0 to 1.6e7, giving colour (127, 255, 0) at vertex 0.
            Assert.Equal(System.Drawing.Color.FromArgb(127, 255, 0), m.VertexColors[0]);
        }

        [Fact]
        public void RegionsTrianglesFramesAndOptimisationReachTheShells()
        {
            var quads = Add(new MillC_FEResultQuads(), Strip(true), 0.0);
            // All eight triangles carry the same 1e7.
            Assert.Equal(Enumerable.Repeat(1e7, 8), Num(quads, 4).Select(v => Math.Round(v, 3)));
            // Plate: a case's load on half (1.5 w), twice as thick (w/8), edge beam on its nodes.
            var s = Plate(out GH_Component fea);
            double w = Num(s, 1)[0];
            Wire(fea, Add(new MillC_LoadCase(), Add(new MillC_FERegionLoad(), Bx(.5, -1, 2, 2), null, null, new Vector3d(0, 0, -1000)), 0.0));
            Assert.Equal(1.5, Num(s, 1)[0] / w, 6);
            Wire(fea, Add(new MillC_FERegionMaterial(), Bx(-1, -1, 2, 2), null, null, 0.02));
            // Stiffness grows with t³, so doubling the thickness divides the deflection by 2³ = 8.
            Assert.Equal(1.5 / 8, Num(s, 1)[0] / w, 2);
            Wire(fea, Add(new MillC_FEFrameCurves(), new LineCurve(P(0, 0), P(1, 0)), Add(new MillC_StockCrossSection(), mat)));
            var sys = (SawapanStatRhino.RStatSystem)Out(s)[0];
            // 11 × 11 plate nodes, with the edge beam's 10 elements reusing plate nodes.
            Assert.Equal(new[] { 121, 10 }, new[] { sys.Nodes.Count, sys.Beams.Count });
            // A number where the material belongs gives no output.
            Assert.Empty(Out(Add(new MillC_FEMeshes(), Grid(1, 1, 1, 1), 1.0, 0.01)));
            // Quad iterations: x (multiplier x^p) to the target volume, at most 0.2 a step.
            s.Params.Input[3].SetPersistentData(3);
            s.Params.Input[4].SetPersistentData(0.5);
            s.ExpireSolution(true);
            double[] x = Num(quads = Add(new MillC_FEResultQuads(), s), 6).Select(Math.Sqrt).ToArray();
            // The mean of x meets the 0.5 target, and the minimum 0.4 is 1 less three steps of
            // 0.2.
            Assert.Equal(new[] { .5, .4 }, new[] { x.Average(), x.Min() }.Select(v => Math.Round(v, 6)));
        }
    }
}
