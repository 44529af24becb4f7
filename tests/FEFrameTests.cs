/*
 * Builds small structural models in a Grasshopper document and checks the solver's results against
 * closed-form beam formulas. Each test instance owns one document. Add places components into it
 * and wires or sets their inputs. Frame assembles a steel bar of 0.1 m square section fixed at the
 * origin. Out re-solves the whole document before reading, so inputs changed between reads take
 * effect. Menu clicks, the reset control and save and load are driven through reflection,
 * synthetic mouse events and a GH_Chunk round trip.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Rhino.Geometry;
using SawapanStatica;
using SawapanStatRhino;
using Xunit;

namespace Millipede.Tests
{
    public class FEFrameTests
    {
        const double EI = 210e9 * 1e-4 / 12;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test starts with an empty document.
        /// </summary>
        readonly GH_Document doc = new GH_Document();

        /// <summary>Adds c; each input is wired (components), typed in (values) or left (null).</summary>
        T Add<T>(T c, params object[] inputs) where T : GH_Component
        {
            doc.AddObject(c, false);
            for (int i = 0; i < inputs.Length; i++)
            {
                // GH_Component[] must be tested before object[]: array covariance makes a
                // component array an object[] too, and it would then be set as data instead of
                // wired.
                if (inputs[i] is GH_Component[] s) Wire(c, i, s);
                else if (inputs[i] is GH_Component w) Wire(c, i, w);
                else if (inputs[i] is object[] a) c.Params.Input[i].SetPersistentData(a);
                else if (inputs[i] != null) c.Params.Input[i].SetPersistentData(inputs[i]);
            }
            return c;
        }

        /// <summary>
        /// Adds one source per component, so several outputs can feed one input.
        /// </summary>
        static void Wire(GH_Component c, int i, params GH_Component[] from) { foreach (var w in from) c.Params.Input[i].AddSource(w.Params.Output[0]); }

        /// <summary>
        /// NewSolution(false) recomputes the document first, so each read sees the latest inputs.
        /// </summary>
        object[] Out(GH_Component c, int i = 0) { doc.NewSolution(false); return Run.Values(c.Params.Output[i]); }

        /// <summary>Raises a protected event handler, as a click does.</summary>
        static void Raise(object target, string handler, EventArgs e)
        {
            // Looks up a non-public instance method by name and calls it with e, as the UI would.
            target.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { e });
        }

        static void Down(ToolStripItem item) { Raise(item, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)); }

        /// <summary>1 kN down at (x, 0, 0).</summary>
        GH_Component Kn(double x) { return Add(new MillC_FEPointLoads(), new Point3d(x, 0, 0), new Vector3d(0, 0, -1000)); }

        /// <summary>
        /// Equals compares boxed enum tags by value; First throws if no item carries the tag.
        /// </summary>
        static ToolStripItem Item(GH_Component c, object tag) { return Menu(c).First(i => Equals(i.Tag, tag)); }

        /// <summary>
        /// A fresh menu on each call, so the items reflect the component's current state.
        /// </summary>
        static ToolStripItem[] Menu(GH_Component c) { var m = new ContextMenuStrip(); c.AppendMenuItems(m); return m.Items.Cast<ToolStripItem>().ToArray(); }

        /// <summary>
        /// Writes c into a chunk and reads it into another component, as saving and reopening does.
        /// </summary>
        static T Saved<T>(GH_Component c, T into) where T : GH_Component { var k = new GH_Chunk("c"); c.Write(k); into.Read(k); return into; }

        static LineCurve Ln(double x0, double y0, double x1, double y1) { return new LineCurve(new Point3d(x0, y0, 0), new Point3d(x1, y1, 0)); }

        /// <summary>Steel 0.1 square (I = 1e-4/12) on curves, fixed at the origin, and more components.</summary>
        MillC_FESolver Frame(out MillC_FEASystem fea, object curves, params GH_Component[] more)
        {
            var cs = Add(new MillC_StockCrossSection { CrossSectionType = CROSSSECTIONS.SquareSolid }, Add(new MillC_StockMaterial()), 0.1);
            var fc = Add(new MillC_FEFrameCurves(), curves, cs);
            // The cast keeps the whole array as the single value of input 0 instead of spreading
            // it over the params inputs.
            fea = Add(new MillC_FEASystem(), (object)more.Concat(new GH_Component[] { fc, Add(new MillC_FEPointSupports(), Point3d.Origin) }).ToArray());
            return Add(new MillC_FESolver(), fea, 0.0);
        }

        [Fact]
        public void CantileverDeflectsPL3Over3EIAndReportsEndForces()
        {
            // A 2 m bar with 1 kN down at its free end.
            var s = Frame(out _, Ln(0, 0, 2, 0), Kn(2));
            var nodes = Add(new MillC_FEResultNodes(), s);
            var frames = Add(new MillC_FEResultFrames(), s);
            // Tip deflection PL³/3EI = 1000 · 8 / 3EI ≈ 0.0015238 m.
            Assert.Equal(1000 * 8 / (3 * EI), (double)Out(s, 1)[0], 12);
            // The last node's rotation about y is PL²/2EI = 1000 · 4 / 2EI.
            Assert.Equal(1000 * 4 / (2 * EI), ((Vector3d)Out(nodes, 2).Last()).Y, 12);
            // Self weight: density 7850 · g · area 0.01 · length 2.
            Assert.Equal(7850 * RStatSystem.Gravity * 0.01 * 2, (double)Out(s, 2)[0], 6);
            // The root moment about y is −PL = −2000.
            Assert.Equal(-2000, ((Vector3d)Out(frames, 2)[0]).Y, 6);
            Assert.Equal(-1000, ((Vector3d)Out(frames, 1)[0]).Z, 6);
            // Bending stress M/W with W = bh²/6 = 0.1 · 0.01 / 6 = 1e-3 / 6.
            Assert.Equal(2000 / (1e-3 / 6), (double)Out(frames, 4)[0], 3);
            // The component message shows the 0.0015238 m deflection to four decimals.
            Assert.StartsWith("U=0.0015", ((MillipedeShared.MillC_UICapsule)s.Attributes).TheMessage);
        }

        [Fact]
        public void LoadCasesSelfWeightAndRegionsApplyAsAsked()
        {
            // Case 0: a region's node load pulls the bar, PL/EA. Case 1: a region's line load and self weight, qL⁴/8EI.
            var end = new Box(new BoundingBox(1.9, -1, -1, 2.1, 1, 1));
            var pull = Add(new MillC_LoadCase(), Add(new MillC_FERegionLoad(), end, new Vector3d(1e5, 0, 0)), 0.0);
            // Null leaves the region load's input 2 unset, so only the 1000 N/m line load on input
            // 3 applies.
            var self = Add(new MillC_LoadCase(), Add(new MillC_FERegionLoad(), new Box(new BoundingBox(-1, -1, -1, 3, 1, 1)), null, new Vector3d(0, 0, -1000)), 1.0);
            var s = Frame(out MillC_FEASystem fea, Ln(0, 0, 2, 0), pull, self);
            s.Params.Input[1].SetPersistentData(1.0);
            // Axial elongation PL/EA = 1e5 · 2 / (210e9 · 0.01).
            Assert.Equal(1e5 * 2 / (210e9 * 0.01), (double)Out(s, 1)[0], 12);
            // Input 6 switches the solver to case 1.
            s.Params.Input[6].SetPersistentData(1);
            s.ExpireSolution(true);
            // The line load plus self weight per metre, 7850 · g · 0.01.
            double q = 1000 + 7850 * RStatSystem.Gravity * 0.01;
            // A cantilever under uniform load: qL⁴/8EI with L⁴ = 16.
            Assert.Equal(q * 16 / (8 * EI), (double)Out(s, 1)[0], 12);

            // Regions: a curve at the origin amends, a box at the end replaces: propped, R = 3qL/8.
            var square = new PolylineCurve(new[] { new Point3d(-.5, -.5, 0), new Point3d(.5, -.5, 0), new Point3d(.5, .5, 0), new Point3d(-.5, .5, 0), new Point3d(-.5, -.5, 0) });
            // Both regions carry support code 4 and join the existing parts on the system's input
            // 0.
            Wire(fea, 0, Add(new MillC_FERegionSupport(), square, 4, true), Add(new MillC_FERegionSupport(), end, 4, false));
            // The system must re-solve to take in the new regions.
            fea.ExpireSolution(true);
            var sys = (RStatSystem)Out(s)[0];
            // Amending keeps the fixed origin at 63, while replacing sets the free end to exactly
            // 4.
            Assert.Equal(new[] { 63, 4 }, sys.Nodes.Select(n => (int)n.SupportType));
            // End reaction of a propped cantilever: 3qL/8 = q · 2 · 3 / 8.
            Assert.Equal(q * 2 * 3 / 8, sys.Beams.Last().ForceAtNode1.z, 6);
        }

        [Fact]
        public void CurvesAreSplitAtCrossingsMergedAndSubdivided()
        {
            // A Brep region gives the beam at the origin another section.
            var tube = Add(new MillC_StockCrossSection(), Add(new MillC_StockMaterial()));
            // The box spans x from −0.1 to 0.4 and encloses only the first half-metre beam.
            var region = Add(new MillC_FERegionMaterial(), Brep.CreateFromBox(new BoundingBox(-0.1, -0.1, -0.1, 0.4, 0.1, 0.1)), tube);
            // Two 2 m lines crossing at (1, 0).
            Frame(out MillC_FEASystem fea, new object[] { Ln(0, 0, 2, 0), Ln(1, -1, 1, 1) }, region);
            // With 0.7 on input 4, each 1 m piece between an end and the crossing becomes two 0.5
            // m beams.
            fea.Params.Input[4].SetPersistentData(0.7);
            var graph = Add(new MillC_FEGraph(), fea);
            var sys = (RStatSystem)Out(fea)[0];
            // Four ends, the crossing and four midpoints make 9 nodes, joined by 8 beams.
            Assert.Equal(9, sys.Nodes.Count);
            Assert.Equal(8, sys.Beams.Count);
            Assert.All(sys.Beams, b => Assert.Equal(0.5, b.Length, 12));
            // Only that beam takes the tube's default section, a hollow circle.
            Assert.Equal(1, sys.Beams.Count(b => b.CrossSection.Type == CROSSSECTIONS.CircHollow));
            Assert.Equal(new object[] { 0, 1 }, Out(graph).Take(2).ToArray());
            // Node ids run 0 to 8 in list order.
            Assert.Equal(Enumerable.Range(0, 9), sys.Nodes.Select(n => n.id));
            // With input 1 off, the lines no longer share a node at the crossing and 8 nodes
            // remain.
            fea.Params.Input[1].SetPersistentData(false);
            fea.ExpireSolution(true);
            Assert.Equal(8, ((RStatSystem)Out(fea)[0]).Nodes.Count);
            // Two iterations, two models of their own.
            fea.Params.Input[1].SetPersistentData(true, false);
            fea.ExpireSolution(true);
            Assert.Equal(new[] { 9, 8 }, Out(fea).Select(m => ((RStatSystem)m).Nodes.Count));
        }

        [Fact]
        public void UnsupportedModelReportsAnErrorAndTheUpVectorTurnsTheSection()
        {
            var cs = Add(new MillC_StockCrossSection { CrossSectionType = CROSSSECTIONS.RectangleSolid }, Add(new MillC_StockMaterial()), 0.08, 0.15);
            // Up vector Y on a bar along x; null leaves input 3 unset.
            var el = Add(new MillC_FEExplicitFrames(), Point3d.Origin, new Point3d(3, 0, 0), cs, null, Vector3d.YAxis);
            var fea = Add(new MillC_FEASystem(), el);
            var s = Add(new MillC_FESolver(), fea, 0.0);
            // Without supports the solver gives no displacement and raises an error saying the
            // model is not stable.
            Assert.Empty(Out(s, 1));
            Assert.Contains(s.RuntimeMessages(GH_RuntimeMessageLevel.Error), m => m.Contains("not stable"));

            // Supported and loaded down it bends about the weak axis, Izz = 0.15·0.08³/12.
            Wire(fea, 0, Add(new MillC_FEPointSupports(), Point3d.Origin), Kn(3));
            fea.ExpireSolution(true);
            // PL³/3EI with L³ = 27 and I = 0.15 · 0.08³ / 12.
            Assert.Equal(1000 * 27 / (3 * 210e9 * 0.15 * Math.Pow(0.08, 3) / 12), (double)Out(s, 1)[0], 12);
        }

        [Fact]
        public void OptimisationMovesStiffnessTowardsTheTargetAndResetRestores()
        {
            // Two cantilevers, one loaded: the other thins out, the loaded one keeps its stiffness.
            var s = Frame(out _, new object[] { Ln(0, 0, 1, 0), Ln(0, 0, 0, 1) }, Kn(1));
            var frames = Add(new MillC_FEResultFrames(), s);
            double before = (double)Out(s, 1)[0], weight = (double)Out(s, 2)[0];
            // Two iterations on input 2 with 0.9 on input 4.
            s.Params.Input[2].SetPersistentData(2);
            s.Params.Input[4].SetPersistentData(0.9);
            s.ExpireSolution(true);
            // Output 5 of the frame results holds one stiffness multiplier for each beam.
            double[] m = Out(frames, 5).Cast<double>().ToArray();
            Assert.Equal(1, m[0], 9);
            // The unloaded bar ends with multiplier 0.36, which is 0.6².
            Assert.Equal(0.6 * 0.6, m[1], 9);
            // Both bars weigh the same, so the total scales by the mean factor, (1 + 0.6) / 2 of
            // the original.
            Assert.Equal((1 + 0.6) / 2 * weight, (double)Out(s, 2)[0], 6);
            // The unloaded bar carries nothing, so the tip deflection does not change.
            Assert.Equal(before, (double)Out(s, 1)[0], 12);

            RectangleF r = s.Attributes.Bounds;
            // A left click at the component's horizontal centre, 6 px above its bottom edge, hits
            // the reset control.
            s.Attributes.RespondToMouseDown(new GH_Canvas(), new GH_CanvasMouseEvent(new PointF(r.X + r.Width / 2, r.Bottom - 6), MouseButtons.Left));
            Assert.Equal(new object[] { 1.0, 1.0 }, Out(frames, 5));
            Assert.Equal(before, (double)Out(s, 1)[0], 12);
        }

        [Fact]
        public void CrossSectionMenuSwapsInputsAndIBeamTakesHeightFirst()
        {
            var mat = Add(new MillC_StockMaterial());
            var cs = Add(new MillC_StockCrossSection(), mat);
            // Mouse down on the item tagged I.
            Down(Item(cs, CROSSSECTIONS.I));
            Assert.Equal(5, cs.Params.Input.Count);
            var sec = (StatCrossSection)Out(cs)[0];
            // Iyy = bh³/12 less the void: 0.1 · 0.2³ / 12 − 0.095 · 0.18³ / 12.
            Assert.Equal(0.1 * 0.2 * 0.2 * 0.2 / 12 - 0.095 * Math.Pow(0.18, 3) / 12, sec.Iyy, 12);
            Assert.Equal(0.2, sec.Height);

            // A round trip through a chunk into a fresh section.
            var read = Saved(cs, Add(new MillC_StockCrossSection()));
            Assert.Equal(CROSSSECTIONS.I, read.CrossSectionType);
            Assert.Equal("T2", read.Params.Input[4].NickName);

            // A non-material gives no section.
            read.Params.Input[0].SetPersistentData(3.0);
            read.ExpireSolution(true);
            Assert.Empty(Out(read));
        }

        [Fact]
        public void StockAndIsotropicMaterialsCarryTheirValues()
        {
            var stock = Add(new MillC_StockMaterial());
            // Clicks every menu item tagged with a material type and records E, G, density and
            // yield stress for each.
            var mats = Menu(stock).Where(i => i.Tag is MATERIALTYPES).Select(i => { Down(i); return (StatMaterial)Out(stock)[0]; }).Select(m => new[] { m.Em, m.Gm, m.Density, m.YieldStress }).ToList();
            // All twelve stock materials have distinct E.
            Assert.Equal(12, mats.Select(v => v[0]).Distinct().Count());
            // The eighth item: E 30e9, G 12.5e9, density 2400, yield 30e6.
            Assert.Equal(new[] { 30e9, 12.5e9, 2400, 30e6 }, mats[7]);
            // E is given in GPa, so 70 becomes 7e10, and ν = 0.25 gives G = E / 2(1 + ν) = 7e10 /
            // 2.5 = 2.8e10.
            var iso = (StatMaterial)Out(Add(new MillC_StockCustomMaterial(), 70.0, 0.25))[0];
            Assert.Equal(7e10, iso.Em);
            Assert.Equal(2.8e10, iso.Gm, 3);
        }

        [Fact]
        public void FrameVisualisationColoursByModeAndKeepsItsMenuChoice()
        {
            var s = Frame(out _, Ln(0, 0, 2, 0), Kn(2));
            double d = (double)Out(s, 1)[0];
            var viz = Add(new MillC_FEVizFrames(), s, true, 1.0, null, 0.5);
            var mesh = (Mesh)Out(viz, 1)[0];
            Assert.Equal(5 * 4, mesh.Vertices.Count);
            // The last vertex colour is pure red.
            Assert.Equal(Color.FromArgb(255, 0, 0), mesh.VertexColors.Last());
            // The default range spans 0 to the peak displacement d.
            Assert.Equal(new Interval(0, d), Out(viz, 2)[0]);
            // With 1.0 on input 2 the deflected curve's tip lies at −d.
            Assert.Equal(-d, ((Curve)Out(viz)[0]).PointAtEnd.Z, 12);

            var item = Item(viz, StatSystem.FRAMECOLORMODE.BENDING_MOMENT);
            // Raises the click on the item's owner menu, choosing bending moment colouring.
            Raise(item.Owner, "OnItemClicked", new ToolStripItemClickedEventArgs(item));
            // The moment range tops out at PL = 2000 and starts at 0.
            Assert.Equal(2000, ((Interval)Out(viz, 2)[0]).Max, 6);
            Assert.Equal(0, ((Interval)Out(viz, 3)[0]).Min, 6);
            // The colour mode survives a save and read.
            Assert.Equal(StatSystem.FRAMECOLORMODE.BENDING_MOMENT, Saved(viz, new MillC_FEVizFrames()).ColorMode);

            // With input 1 off the curve is unchanged, the mesh has 4 faces and no range is
            // output.
            viz.Params.Input[1].SetPersistentData(false);
            viz.ExpireSolution(true);
            Assert.Equal(-d, ((Curve)Out(viz)[0]).PointAtEnd.Z, 12);
            Assert.Equal(4, ((Mesh)Out(viz, 1)[0]).Faces.Count);
            Assert.Empty(Out(viz, 2));
        }
    }
}
