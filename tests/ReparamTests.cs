/*
 * MillC_GeomReparam turns a mesh and a vector per vertex into a System, and the ROUT components
 * read that System back as curves, vectors, a mesh, quads, planes or a mapped pattern. The
 * distance, image and 2D stress components build Systems of their own. Most checks run on a flat
 * 11 × 11 vertex grid, where a field along X gives straight lines one unit apart. Levels reduces
 * any set of output curves to the sorted distinct positions of their long straight lines, so the
 * checks don't depend on curve order or on how lines are split.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Millipede;
using Rhino.Geometry;
using Xunit;

namespace Millipede.Tests
{
    public class ReparamTests
    {
        // A flat grid of 10 x 10 quads, 4.6 x 4.6 unless the cell is given.
        static Mesh Grid(double cell = 0.46)
        {
            var m = new Mesh();
            // Vertex j sits at column j % 11 and row j / 11, so point (x, y) has index 11y + x.
            for (int j = 0; j < 121; j++) m.Vertices.Add(j % 11 * cell, j / 11 * cell, 0);
            // j % 11 < 10 skips the last column, whose right neighbour would wrap into the next
            // row, and j < 110 stops below the top row; j = 0 gives 0, 1, 12, 11.
            for (int j = 0; j < 110; j++) if (j % 11 < 10) m.Faces.AddFace(j, j + 1, j + 12, j + 11);
            return m;
        }

        static T Add<T>(GH_Document doc, object in0) where T : GH_Component, new()
        {
            var c = new T();
            doc.AddObject(c, false);
            // A parameter is wired as a source; an object[] is set as several items and any other
            // value as one.
            if (in0 is IGH_Param p) c.Params.Input[0].AddSource(p);
            else c.Params.Input[0].SetPersistentData(in0 as object[] ?? new[] { in0 });
            return c;
        }

        /// <summary>
        /// One copy for each of the grid's 121 vertices.
        /// </summary>
        static object[] Along(Vector3d d) => Enumerable.Repeat((object)d, 121).ToArray();

        /// <summary>
        /// True for unit X within 1e-9; the cast throws on anything but a Vector3d.
        /// </summary>
        static bool IsX(object v) => ((Vector3d)v - new Vector3d(1, 0, 0)).Length < 1e-9;

        static MillC_GeomReparam Reparam(GH_Document doc, Mesh m, object[] field)
        {
            var r = Add<MillC_GeomReparam>(doc, m);
            r.Params.Input[1].SetPersistentData(field);
            return r;
        }

        // The grid's System along the field (X if none).
        static IGH_Param GridSystem(GH_Document doc, object[] field = null) => Reparam(doc, Grid(), field ?? Along(new Vector3d(1, 0, 0))).Params.Output[0];

        // Levels (> 0) of the straight lines along X (0) or Y (1).
        static double[] Levels(object[] curves, int axis)
        {
            // The coordinate that stays constant along a line: Y for lines along X (axis 0), X for
            // lines along Y.
            Func<Point3d, double> at = p => axis == 0 ? p.Y : p.X;
            // Keeps curves whose ends share that coordinate within 1e-6 and that are longer than
            // 1, rounds each level to six places, drops the zero border and merges repeats, so two
            // segments at Y = 2.0000001 count once as 2.
            return curves.Cast<Curve>().Where(c => Math.Abs(at(c.PointAtEnd) - at(c.PointAtStart)) < 1e-6 && c.GetLength() > 1)
                .Select(c => Math.Round(at(c.PointAtStart), 6)).Where(x => x > 0.01).Distinct().OrderBy(x => x).ToArray();
        }

        [Fact]
        public void GridWithConstantFieldGivesEvenStraightLines()
        {
            var doc = new GH_Document();
            // The field has length 2 and a Z part, yet the lines must lie one unit apart along
            // both axes, at 1 to 4 within the 4.6 grid.
            var r = Reparam(doc, Grid(), Along(new Vector3d(2, 0, 0.5)));
            var c = Add<ROUT_Curves>(doc, r.Params.Output[0]);
            // A plain number on the curves reader instead of a System.
            var bad = Add<ROUT_Curves>(doc, 3.0);
            doc.NewSolution(false);
            // Not a system: no output, no error.
            Assert.Empty(Run.Values(bad.Params.Output[0]));
            Assert.Empty(bad.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            object[] lines = Run.Values(c.Params.Output[0]);
            Assert.Equal(new[] { 1.0, 2, 3, 4 }, Levels(lines, 0));
            Assert.Equal(new[] { 1.0, 2, 3, 4 }, Levels(lines, 1));

            // Doubling omega halves the spacing; no field gives the net along X and Y.
            r.Params.Input[2].SetPersistentData(2.0);
            r.Params.Input[1].SetPersistentData();
            r.ExpireSolution(true);
            // Spacing of 0.5 gives nine levels, 0.5 to 4.5, within the 4.6 width.
            Assert.Equal(Enumerable.Range(1, 9).Select(i => i * 0.5), Levels(Run.Values(c.Params.Output[0]), 0));
        }

        [Fact]
        public void RadialFieldOnADiscGivesRingsAndSpokes()
        {
            // A centre and 8 rings of 24; the field points out.
            var m = new Mesh();
            var field = new object[193];
            // The centre has no outward direction, so its vector is zero.
            field[0] = Vector3d.Zero;
            m.Vertices.Add(0, 0, 0);
            for (int i = 1; i <= 192; i++)
            {
                // Vertex i lies at angle i × 15 degrees.
                var d = new Vector3d(Math.Cos(i * Math.PI / 12), Math.Sin(i * Math.PI / 12), 0);
                // Ring (i + 23) / 24 has radius 0.25 per ring: i = 24 ends ring 1 and i = 25
                // starts ring 2, so radii run from 0.25 to 2.
                m.Vertices.Add(Point3d.Origin + d * (0.25 * ((i + 23) / 24)));
                field[i] = d;
                // The next vertex on the same ring, wrapping from each multiple of 24 back to the
                // ring's start, so 24 is followed by 1.
                int i1 = i % 24 == 0 ? i - 23 : i + 1;
                // The first ring fans to the centre; each later ring makes quads with the vertices
                // 24 lower, on the ring inside.
                if (i <= 24) m.Faces.AddFace(0, i, i1);
                else m.Faces.AddFace(i - 24, i, i1, i1 - 24);
            }
            var doc = new GH_Document();
            var rp = Reparam(doc, m, field);
            rp.Params.Input[2].SetPersistentData(3.0);
            var c = Add<ROUT_Curves>(doc, rp.Params.Output[0]);
            doc.NewSolution(false);
            int rings = 0, spokes = 0;
            // Only curves longer than 1 count.
            foreach (Curve cv in Run.Values(c.Params.Output[0]).Where(x => ((Curve)x).GetLength() > 1))
            {
                // Taking positions as vectors from the centre, a ring keeps start and middle at
                // equal radius within 0.01, and a spoke's ends are nearly in line with the centre,
                // their cross product under 2 % of the chord.
                Vector3d a = (Vector3d)cv.PointAtStart, b = (Vector3d)cv.PointAtEnd, h = (Vector3d)cv.PointAt(cv.Domain.Mid);
                if (Math.Abs(a.Length - h.Length) < 0.01) rings++;
                else if (Vector3d.CrossProduct(a, b).Length < 0.02 * (a - b).Length) spokes++;
            }
            Assert.True(rings >= 4 && spokes >= 5);
        }

        [Fact]
        public void LineFieldIgnoresSignsAndFillsGaps()
        {
            var doc = new GH_Document();
            // Signs alternate from one vertex to the next, and each vertex with i % 7 == 3 gets a
            // zero vector.
            var field = Enumerable.Range(0, 121).Select(i => (object)(i % 7 == 3 ? Vector3d.Zero : new Vector3d(i % 2 == 0 ? 1 : -1, 0, 0))).ToArray();
            var c = Add<ROUT_Curves>(doc, GridSystem(doc, field));
            doc.NewSolution(false);
            object[] lines = Run.Values(c.Params.Output[0]);
            Assert.Equal(10, lines.Length);
            // Despite the flipped and missing vectors, ten curves come back, with levels 1 to 4
            // along Y.
            Assert.Equal(new[] { 1.0, 2, 3, 4 }, Levels(lines, 1));
        }

        [Fact]
        public void FieldGivesTheScaledDirectionPerVertex()
        {
            var doc = new GH_Document();
            var f = Add<ROUT_Field>(doc, GridSystem(doc));
            doc.NewSolution(false);
            // Output 0 holds points, so vertex 1 is at (0.46, 0); output 1 must be unit X at all
            // 121 vertices.
            Assert.Equal(0.46, ((Point3d)Run.Values(f.Params.Output[0])[1]).X, 6);
            Assert.Equal(121, Run.Values(f.Params.Output[1]).Count(IsX));
        }

        [Fact]
        public void MeshCarriesTheParameters()
        {
            var doc = new GH_Document();
            var o = Add<ROUT_Mesh>(doc, GridSystem(doc));
            doc.NewSolution(false);
            var m = (Mesh)Run.Values(o.Params.Output[0])[0];
            // 200 faces, two for each of the grid's 100 quads.
            Assert.Equal(200, m.Faces.Count);
            // Weighting Y by 10 compares both X and Y with the texture coordinates in one number,
            // to four places.
            for (int i = 0; i < m.Vertices.Count; i++) Assert.Equal(m.Vertices[i].X + m.Vertices[i].Y * 10, m.TextureCoordinates[i].X + m.TextureCoordinates[i].Y * 10, 4);
        }

        [Fact]
        public void QuadsAndPlanesSitOnTheNetNodes()
        {
            var doc = new GH_Document();
            var sys = GridSystem(doc);
            var q = Add<ROUT_Quads>(doc, sys);
            var p = Add<ROUT_Planes>(doc, sys);
            var q5 = Add<ROUT_Quads>(doc, Reparam(doc, Grid(0.5), Along(new Vector3d(1, 0, 0))).Params.Output[0]);
            doc.NewSolution(false);
            var m = (Mesh)Run.Values(q.Params.Output[0])[0];
            // Nodes at whole parameter values 0 to 4 on the 4.6 grid give 5 × 5 vertices and 4 × 4
            // quads.
            Assert.Equal(new[] { 25, 16 }, new[] { m.Vertices.Count, m.Faces.Count });
            // A 5 x 5 grid: the nodes on its upper borders are found too.
            Assert.Equal(36, ((Mesh)Run.Values(q5.Params.Output[0])[0]).Vertices.Count);
            // All 25 planes must face +X, with origin X within 0.01 of a whole number.
            Assert.Equal(25, Run.Values(p.Params.Output[0]).Count(x => ((Plane)x).XAxis.X > 0.999 && Math.Abs(((Plane)x).Origin.X % 1 - 0.5) > 0.49));
            Assert.All(Run.Values(p.Params.Output[1]), x => Assert.Equal(1.0, (double)x, 6));
        }

        [Fact]
        public void OneCellPatternMapsOntoEveryCell()
        {
            var doc = new GH_Document();
            var p = Add<ROUT_Pattern>(doc, GridSystem(doc));
            // A unit line on the cell's base and a point at its centre.
            p.Params.Input[1].SetPersistentData(new LineCurve(new Point3d(0, 0, 0), new Point3d(1, 0, 0)));
            p.Params.Input[2].SetPersistentData(new Point3d(0.5, 0.5, 0));
            doc.NewSolution(false);
            object[] pts = Run.Values(p.Params.Output[1]);
            // Centres from 0.5 to 4.5 fit inside 4.6 along both axes, so 5 × 5 points, each at
            // (0.5, 0.5) modulo 1.
            Assert.Equal(25, pts.Length);
            Assert.All(pts, x => Assert.True(new Point3d(((Point3d)x).X % 1, ((Point3d)x).Y % 1, 0).DistanceTo(new Point3d(0.5, 0.5, 0)) < 1e-6));
            Assert.Equal(20, Run.Values(p.Params.Output[0]).Length);
            // Twenty mapped lines, each still 1 long.
            Assert.All(Run.Values(p.Params.Output[0]), x => Assert.Equal(1.0, ((Line)x).Length, 6));
        }

        [Fact]
        public void DistancePatternFollowsTheGuideCurve()
        {
            var doc = new GH_Document();
            var d = Add<MillC_GeomDistancePattern>(doc, Grid());
            // A straight guide along X at Y = 2.3 that crosses the whole grid.
            d.Params.Input[1].SetPersistentData(new LineCurve(new Point3d(-1, 2.3, 0), new Point3d(6, 2.3, 0)), 7.0);
            var c = Add<ROUT_Curves>(doc, d.Params.Output[1]);
            doc.NewSolution(false);
            // Every vector must run along ±X, parallel to the guide, and the curves give levels 1
            // to 4 along X.
            Assert.All(Run.Values(d.Params.Output[0]), v => Assert.True(Math.Abs(((Vector3d)v).X) > 0.999));
            Assert.Equal(new[] { 1.0, 2, 3, 4 }, Levels(Run.Values(c.Params.Output[0]), 0));
        }

        [Fact]
        public void ImagePatternFollowsTheGradientAndSkipsAMissingFile()
        {
            string file = Path.GetTempPath() + "reparam.png";
            using (var b = new Bitmap(20, 20))
            {
                // Pixel x of 400 goes to column x % 20 and row x / 20; column c gets grey 12c in
                // each channel, and subtracting 0x1000000 sets the alpha byte of the ARGB integer
                // to 255, so brightness rises along X only.
                for (int x = 0; x < 400; x++) b.SetPixel(x % 20, x / 20, Color.FromArgb(x % 20 * 0x0C0C0C - 0x1000000));
                b.Save(file);
            }
            var doc = new GH_Document();
            var r = Add<MillC_GeomImagePattern>(doc, new object[] { file, file + ".missing" });
            r.Params.Input[1].SetPersistentData(NurbsSurface.CreateFromCorners(new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 4, 0), new Point3d(0, 4, 0)));
            r.Params.Input[2].SetPersistentData(12);
            var f = Add<ROUT_Field>(doc, r.Params.Output[0]);
            doc.NewSolution(false);
            // Of the real file and the missing one, a single System comes back.
            Assert.Single(Run.Values(r.Params.Output[0]));
            // A 4 × 4 surface with input 2 at 12 gives 12 × 12 = 144 vectors, all along X with the
            // gradient.
            Assert.Equal(144, Run.Values(f.Params.Output[1]).Count(IsX));
            // Twice as long along u as along v: 12 x 6 nodes.
            r.Params.Input[1].SetPersistentData(NurbsSurface.CreateFromCorners(new Point3d(0, 0, 0), new Point3d(8, 0, 0), new Point3d(8, 4, 0), new Point3d(0, 4, 0)));
            r.ExpireSolution(true);
            Assert.Equal(72, Run.Values(f.Params.Output[1]).Length);
        }

        [Fact]
        public void TopoStressPatternFollowsThePrincipalStress()
        {
            var doc = new GH_Document();
            var b = Add<MillC_Topo2DRegionBoundary>(doc, new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 4, 0), new Point3d(0, 0, 0) }));
            var m = Add<MillC_Topostruct2D>(doc, b.Params.Output[0]);
            doc.NewSolution(false);
            // Pure shear: principal axes at 45 degrees.
            foreach (var n in ((SawapanStatRhino.RStatSystem2D)Run.Values(m.Params.Output[0])[0]).Nodes.Values) n.Stress.Set(0, 1, 0);
            var c = Add<ROUT_Curves>(doc, Add<MillC_Topo2dResultsPattern>(doc, m.Params.Output[0]).Params.Output[0]);
            doc.NewSolution(false);
            Assert.True(Run.Values(c.Params.Output[0]).Length > 4);
            // More than four curves, each with ends that differ by equal amounts in X and Y, so at
            // 45 degrees.
            Assert.All(Run.Values(c.Params.Output[0]), x => { Vector3d d = ((Curve)x).PointAtEnd - ((Curve)x).PointAtStart; Assert.Equal(Math.Abs(d.X), Math.Abs(d.Y), 6); });
        }
    }
}
