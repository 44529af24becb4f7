/*
 * Builds Grasshopper documents in memory, gives each geometry component persistent input data or
 * wires it to another component's output, solves, and reads results back through Run.Values. After
 * an input changes, ExpireSolution(true) solves the component again, so a second case can be
 * checked on the same document. Area, HasEdge and SaddleFrame are shared helpers: Area measures
 * coverage and relaxation, HasEdge checks that constraint polylines run along mesh edges, and
 * SaddleFrame gives a closed frame that no plane contains for the minimal-surface components.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Millipede;
using Rhino.Geometry;
using Xunit;

namespace Millipede.Tests
{
    public class GeometryTests
    {
        /// <summary>
        /// Adds half the cross-product length of triangle (A, B, C) for every face and, for quads
        /// only, of triangle (A, C, D), so a unit-square quad gives 0.5 + 0.5 = 1. A quad that is
        /// not planar is measured as those two triangles, split along A–C.
        /// </summary>
        static double Area(Mesh m)
        {
            double a = 0;
            foreach (MeshFace f in m.Faces)
            {
                Point3d p = m.Vertices[f.A], q = m.Vertices[f.B], r = m.Vertices[f.C], s = m.Vertices[f.D];
                a += 0.5 * Vector3d.CrossProduct(q - p, r - p).Length + (f.IsQuad ? 0.5 * Vector3d.CrossProduct(r - p, s - p).Length : 0);
            }
            return a;
        }

        static bool HasEdge(Mesh m, Point3d a, Point3d b)
        {
            // Each point maps to the first vertex within 1e-6; a point with no such vertex gives
            // index -1, which no face holds, so the answer is then false.
            int i = Array.FindIndex(m.Vertices.ToPoint3dArray(), v => v.DistanceTo(a) < 1e-6), j = Array.FindIndex(m.Vertices.ToPoint3dArray(), v => v.DistanceTo(b) < 1e-6);
            // Only the A–B, B–C and C–A sides are searched, in either direction, so the helper
            // suits triangle meshes.
            return m.Faces.Any(f => new[] { (f.A, f.B), (f.B, f.C), (f.C, f.A) }.Any(e => e == (i, j) || e == (j, i)));
        }

        static Curve[] SaddleFrame()
        {
            // The corners of the unit square alternate between z = 0.5 and z = -0.5, and the
            // modulo joins the last corner back to the first, closing a twisted four-line frame.
            var p = new[] { new Point3d(0, 0, 0.5), new Point3d(1, 0, -0.5), new Point3d(1, 1, 0.5), new Point3d(0, 1, -0.5) };
            return Enumerable.Range(0, 4).Select(i => (Curve)new LineCurve(p[i], p[(i + 1) % 4])).ToArray();
        }

        [Fact]
        public void DiscretizationConformsToCurveAndPoint()
        {
            var doc = new GH_Document();
            var d = new MillC_GeomDiscretization();
            doc.AddObject(d, false);
            d.Params.Input[0].SetPersistentData(Brep.CreateFromSurface(NurbsSurface.CreateFromCorners(new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 0), new Point3d(0, 1, 0))));
            d.Params.Input[1].SetPersistentData(new LineCurve(new Point3d(0, 0.3, 0), new Point3d(1, 0.6, 0)), new LineCurve(new Point3d(0, 0, 1), new Point3d(1, 0, 1)));
            d.Params.Input[2].SetPersistentData(new Point3d(0.7, 0.2, 0), new Point3d(0.5, 0.45, 0));
            // Input 4 is 0.1, and the edge-length bounds below are set around it.
            d.Params.Input[4].SetPersistentData(0.1);
            doc.NewSolution(false);

            var m = (Mesh)Run.Values(d.Params.Output[0]).Single();
            // The triangles' total area must equal the unit square's to six places.
            Assert.Equal(1.0, Area(m), 6);
            var edges = m.Faces.SelectMany(f => new[] { (f.A, f.B), (f.B, f.C), (f.C, f.A) }).Select(e => m.Vertices.Point3dAt(e.Item1).DistanceTo(m.Vertices[e.Item2])).ToList();
            // The longest edge must lie in [0.1, 0.12] and the mean in [0.07, 0.1]; an interior
            // edge counts once for each face beside it.
            Assert.InRange(edges.Max(), 0.1, 0.12);
            Assert.InRange(edges.Average(), 0.07, 0.1);
            // The constraint point (0.7, 0.2) must appear as a mesh vertex.
            Assert.Contains(m.Vertices.ToPoint3dArray(), v => v.DistanceTo(new Point3d(0.7, 0.2, 0)) < 1e-6);
            // beta = sqrt 2 bounds every angle from below by asin(1 / (2 sqrt 2)) = 20.7 degrees.
            foreach (MeshFace f in m.Faces)
            {
                Point3d a = m.Vertices[f.A], b = m.Vertices[f.B], c = m.Vertices[f.C];
                double s = Math.Min(a.DistanceTo(b), Math.Min(b.DistanceTo(c), c.DistanceTo(a)));
                // Twice the area over the product of the sides is 1 / (2R) for circumradius R, and
                // by the law of sines the shortest side s is 2R times the sine of the smallest
                // angle, so the expression is that sine; 0.35 allows angles down to about 20.5
                // degrees, just under the 20.7 degree bound.
                Assert.True(Vector3d.CrossProduct(b - a, c - a).Length / (a.DistanceTo(b) * b.DistanceTo(c) * c.DistanceTo(a)) * s >= 0.35);
            }
            var plys = Run.Values(d.Params.Output[1]).Cast<Curve>().Select(c => { c.TryGetPolyline(out Polyline p); return p; }).ToList();
            // (0.5, 0.45) lies on the first input line, since y = 0.3 + 0.3 × 0.5 there, so the
            // second input point must appear as one of its polyline vertices.
            Assert.Contains(plys[0], p => p.DistanceTo(new Point3d(0.5, 0.45, 0)) < 1e-9);
            // Each consecutive pair of polyline points must be a mesh edge, so the mesh follows
            // the curve.
            for (int i = 1; i < plys[0].Count; i++) Assert.True(HasEdge(m, plys[0][i - 1], plys[0][i]));
            // The line at z = 1 lies off the surface and is 1 long, so 11 points mean 10 segments
            // of 0.1.
            Assert.Equal(11, plys[1].Count);
            // Solving again lets the remark messages of that run be read.
            d.ExpireSolution(true);
            Assert.Contains("Create: \t1", d.RuntimeMessages(GH_RuntimeMessageLevel.Remark));
        }

        [Fact]
        public void DiscretizationCapsRefinementAndNeedsBrepOrCurve()
        {
            var doc = new GH_Document();
            var d = new MillC_GeomDiscretization();
            doc.AddObject(d, false);
            d.Params.Input[0].SetPersistentData(Brep.CreateFromBox(new BoundingBox(0, 0, 0, 1, 1, 0.5)));
            d.Params.Input[4].SetPersistentData(0.25);
            d.Params.Input[5].SetPersistentData(0);
            doc.NewSolution(false);
            // Six faces, boundary nodes only: 4x4 sides give 16 nodes and 14 triangles, 4x2 sides 12 and 10.
            var ms = Run.Values(d.Params.Output[0]).Cast<Mesh>().ToList();
            // The two 1 × 1 faces come first: a 16-node boundary polygon splits into 16 − 2 = 14
            // triangles, and a 12-node one into 10.
            Assert.Equal(new[] { 14, 14, 10, 10, 10, 10 }, ms.Select(m => m.Faces.Count));
            // Two faces of 1 and four of 0.5 give 4.
            Assert.Equal(4.0, ms.Sum(Area), 6);

            // Clearing the brep leaves only a point, and both outputs must then be empty.
            d.Params.Input[0].SetPersistentData();
            d.Params.Input[2].SetPersistentData(new Point3d(0, 0, 0));
            d.ExpireSolution(true);
            Assert.Empty(Run.Values(d.Params.Output[0]));
            Assert.Empty(Run.Values(d.Params.Output[1]));
        }

        [Fact]
        public void WrapperPeaksAtTwoPoints()
        {
            var doc = new GH_Document();
            var w = new MillC_GeomIsoWrapper();
            doc.AddObject(w, false);
            w.Params.Input[0].SetPersistentData(new Point3d(-1, -1, -1), new Point3d(1, 1, 1));
            // Inputs 5 to 7 all at 3 give 3 × 3 × 3 = 27 values, with the two input points at
            // indices 0 and 26.
            for (int i = 5; i < 8; i++) w.Params.Input[i].SetPersistentData(3);
            doc.NewSolution(false);
            var v = Run.Values(w.Params.Output[0]).Cast<double>().ToList();
            Assert.Equal(27, v.Count);
            // The expected values are sums of exp(-d²) over the two points: at corner (-1, -1, -1)
            // its own point adds 1 and the other, at squared distance 12, adds exp(-12).
            Assert.Equal(1 + Math.Exp(-12), v[0], 9);
            Assert.Equal(v[0], v[26], 9);
            // Index 13 = 1 + 3 + 9 is the centre, at squared distance 3 from both points, which
            // gives 2 exp(-3).
            Assert.Equal(2 * Math.Exp(-3), v[13], 9);
            // Every other value must stay below the corner peaks.
            Assert.True(v.Skip(1).Take(25).All(x => x < v[0]));

            w.Params.Input[6].SetPersistentData(1);
            w.ExpireSolution(true);
            // A count of 1 on input 6 yields no values.
            Assert.Empty(Run.Values(w.Params.Output[0]));
        }

        [Fact]
        public void ContoursOfALinearFieldAreStraightAndEven()
        {
            var doc = new GH_Document();
            var g = new Mesh();
            // A 5 × 5 vertex grid 0.25 apart, where vertex (i, j) has index j × 5 + i.
            for (int j = 0; j < 5; j++) for (int i = 0; i < 5; i++) g.Vertices.Add(i * 0.25, j * 0.25, 0);
            // Each quad runs from (i, j) to its right neighbour and then to the two vertices
            // above, counter-clockwise.
            for (int j = 0; j < 4; j++) for (int i = 0; i < 4; i++) g.Faces.AddFace(j * 5 + i, j * 5 + i + 1, j * 5 + i + 6, j * 5 + i + 5);
            var c = new MillC_GeomMeshContours();
            doc.AddObject(c, false);
            c.Params.Input[0].SetPersistentData(g);
            // The field 2x + y is linear, so crossings interpolated along edges are exact; it
            // rises from 0 at the origin to 3 at (1, 1).
            c.Params.Input[1].SetPersistentData(g.Vertices.Select(p => (object)(2.0 * p.X + p.Y)).ToArray());
            c.Params.Input[2].SetPersistentData(0.3, 1.0, 1.7, 5.0);
            doc.NewSolution(false);
            var tree = c.Params.Output[0].VolatileData;
            Assert.Equal(4, tree.PathCount);
            // 5.0 is above the field's maximum of 3, so its branch keeps its path but holds no
            // lines.
            Assert.Empty(tree.get_Branch(tree.Paths[3]));
            double[] iso = { 0.3, 1.0, 1.7 };
            // Each expected length is a straight cut of the unit square: 1.0 runs from (0.5, 0) to
            // (0, 1), giving √1.25, and 1.7 from (0.85, 0) to (0.35, 1), giving √(0.5² + 1).
            double[] length = { Math.Sqrt(0.15 * 0.15 + 0.3 * 0.3), Math.Sqrt(1.25), Math.Sqrt(0.5 * 0.5 + 1) };
            for (int k = 0; k < 3; k++)
            {
                var lines = tree.get_Branch(tree.Paths[k]).Cast<GH_Line>().Select(l => l.Value).ToList();
                Assert.All(lines, l => Assert.Equal(iso[k], 2 * l.From.X + l.From.Y, 6));
                Assert.All(lines, l => Assert.Equal(iso[k], 2 * l.To.X + l.To.Y, 6));
                Assert.Equal(length[k], lines.Sum(l => l.Length), 6);
            }

            c.Params.Input[1].SetPersistentData(1.0, 2.0);
            c.ExpireSolution(true);
            // Two values for 25 vertices must give no contours.
            Assert.Empty(Run.Values(c.Params.Output[0]));
        }

        [Fact]
        public void MinimalSurfaceRelaxesADiscretizedSaddle()
        {
            var doc = new GH_Document();
            var d = new MillC_GeomDiscretization();
            doc.AddObject(d, false);
            d.Params.Input[0].SetPersistentData(Brep.CreateEdgeSurface(SaddleFrame()));
            d.Params.Input[4].SetPersistentData(0.25);
            var s = new MillC_GeomMinisurf();
            doc.AddObject(s, false);
            s.Params.Input[0].AddSource(d.Params.Output[0]);
            s.Params.Input[1].SetPersistentData(100);
            s.Params.Input[2].SetPersistentData(1.0);
            doc.NewSolution(false);
            var before = (Mesh)Run.Values(d.Params.Output[0]).Single();
            var after = (Mesh)Run.Values(s.Params.Output[0]).Single();
            // Relaxing keeps the vertex count, must cut the area by at least 1e-3, leave every
            // naked boundary vertex in place and move every interior one.
            Assert.Equal(before.Vertices.Count, after.Vertices.Count);
            Assert.True(Area(after) < Area(before) - 1e-3);
            bool[] naked = before.GetNakedEdgePointStatus();
            for (int i = 0; i < naked.Length; i++)
                if (naked[i]) Assert.Equal(before.Vertices[i], after.Vertices[i]);
                else Assert.NotEqual(before.Vertices[i], after.Vertices[i]);

            // A zero-area triangle (0, 2, 1 on a line) adds nothing: the apex still sinks, and no vertex turns NaN.
            var fan = new Mesh();
            foreach (var v in new[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(2, 0, 0), new Point3d(2, 2, 0), new Point3d(0, 2, 0), new Point3d(1, 1, 1) }) fan.Vertices.Add(v.X, v.Y, v.Z);
            for (int k = 0; k < 5; k++) fan.Faces.AddFace(k, (k + 1) % 5, 5);
            // This face also gives edges 0–1 and 1–2 a second face, so vertex 1 sits on no naked
            // edge and may move.
            fan.Faces.AddFace(0, 2, 1);
            // Run.Solved adds and solves the component before it has input; the input is set
            // afterwards and ExpireSolution solves it again.
            var z = Run.Solved(doc, new MillC_GeomMinisurf());
            z.Params.Input[0].SetPersistentData(fan);
            z.Params.Input[1].SetPersistentData(5);
            z.ExpireSolution(true);
            var sunk = ((Mesh)Run.Values(z.Params.Output[0]).Single()).Vertices.ToPoint3dArray();
            Assert.InRange(sunk[5].Z, 0, 0.99);
            // Every comparison with NaN is false, so InRange fails on a NaN coordinate.
            Assert.InRange(sunk[1].Z, -1, 1);
        }

        [Fact]
        public void MinimalSurfaceFromFourEdges()
        {
            var doc = new GH_Document();
            var e = new MillC_GeomMiniSurfEdge();
            doc.AddObject(e, false);
            e.Params.Input[0].SetPersistentData(SaddleFrame());
            // With input 1 at 0 this mesh is the reference that the relaxed one must undercut.
            e.Params.Input[1].SetPersistentData(0);
            doc.NewSolution(false);
            var coons = (Mesh)Run.Values(e.Params.Output[0]).Single();
            // Four 6x6 patches welded along the spokes: 11x11 vertices, 100 quads, 40 on the frame.
            Assert.Equal(121, coons.Vertices.Count);
            Assert.Equal(100, coons.Faces.Count);
            Assert.Equal(40, coons.GetNakedEdgePointStatus().Count(b => b));

            // The same frame as one closed polyline: the four line starts plus the first corner
            // again.
            e.Params.Input[0].SetPersistentData(new PolylineCurve(SaddleFrame().Select(c => c.PointAtStart).Concat(new[] { new Point3d(0, 0, 0.5) })));
            e.Params.Input[1].SetPersistentData(50);
            e.Params.Input[2].SetPersistentData(1.0);
            e.ExpireSolution(true);
            var relaxed = (Mesh)Run.Values(e.Params.Output[0]).Single();
            Assert.Equal(121, relaxed.Vertices.Count);
            // The vertex count must stay at 121 and the area fall by at least 5e-4.
            Assert.True(Area(relaxed) < Area(coons) - 5e-4);
        }
    }
}
