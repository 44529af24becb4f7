/*
 * Tests the cotangent-weighted eigen system components: a small grid or triangle mesh goes through
 * EIGEN_Build, and the resulting system is wired into a consumer component in the same document.
 * The document is solved before any output is read. Expected values are worked out by hand from
 * the geometry: unit-norm modes, √area times centroid, and known displacements. When a test
 * changes an input it calls ExpireSolution(true), so the next read reflects the change.
 */
using System;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using SawapanStatRhino;
using Xunit;
using static Millipede.Tests.UtilityTests;

namespace Millipede.Tests
{
    public class EigenTests
    {
        /// <summary>c wired to the EigenSystem of a grid of k × k unit quads, its centre at z = bump.</summary>
        private static T Wired<T>(T c, int k = 2, double bump = 0) where T : GH_Component
        {
            // n is the vertex count per row; vertex q sits at column q % n, row q / n, so for k =
            // 2 the nine vertices run (0,0), (1,0), (2,0), (0,1) … (2,2).
            int n = k + 1;
            var m = new Mesh();
            // Only q = (n² − 1) / 2 gets the bump, the centre vertex when n is odd: for k = 2 that
            // is q = 4 at (1, 1), for k = 4 it is q = 12 at (2, 2); for an even n no q matches and
            // the grid stays flat.
            for (int q = 0; q < n * n; q++) m.Vertices.Add(q % n, q / n, 2 * q == n * n - 1 ? bump : 0);
            // v is the lower-left vertex of quad q, recomputed after ++q as row (q / k) times n
            // plus column q % k; for k = 2 the quads start at 0, 1, 3, 4, skipping the last
            // column, and each face runs counter-clockwise.
            for (int q = 0, v = 0; q < k * k; v = ++q / k * n + q % k) m.Faces.AddFace(v, v + 1, v + n + 1, v + n);
            var doc = new GH_Document();
            // The component's input 0 reads the very system EIGEN_Build puts on its output 0,
            // which the last check of VisualizationDisplacesAndColours relies on.
            c.Params.Input[0].AddSource(Build(m, doc).Params.Output[0]);
            return Run.Solved(doc, c);
        }

        private static EIGEN_Build Build(Mesh m, GH_Document doc)
        {
            var b = new EIGEN_Build();
            b.Params.Input[0].SetPersistentData(m);
            return Run.Solved(doc, b);
        }

        /// <summary>
        /// Returns the vertices of the first mesh on output 0 in index order, which the index-based
        /// checks below rely on.
        /// </summary>
        private static Point3d[] Pts(GH_Component c) => ((Mesh)Run.Values(c.Params.Output[0])[0]).Vertices.ToPoint3dArray();

        [Fact]
        public void BuildGivesZeroSixSixForAnEquilateralTriangle()
        {
            // cot 60° weights ½/√3 over vertex areas √3/12: 3w/a = 6
            var m = new Mesh();
            // Side 1 with its apex at height √0.75 makes every angle 60°.
            m.Vertices.Add(0, 0, 0); m.Vertices.Add(1, 0, 0); m.Vertices.Add(0.5, Math.Sqrt(0.75), 0);
            m.Faces.AddFace(0, 1, 2);
            var b = Build(m, new GH_Document());
            // Outputs 1 and 2 are each expected to hold the single value 3.
            Assert.Equal(new object[] { 3, 3 }, Run.Values(b.Params.Output[1]).Concat(Run.Values(b.Params.Output[2])));
            Near(new[] { 0.0, 6, 6 }, Nums(b.Params.Output[3]), 1e-6);
            // Input 1 limits the modes: 3 − modes / 2 expects two values for 2 and all three for
            // 0, so 0 does not mean none.
            foreach (int modes in new[] { 2, 0 })
            {
                b.Params.Input[1].SetPersistentData(modes);
                b.ExpireSolution(true);
                Assert.Equal(3 - modes / 2, Nums(b.Params.Output[3]).Length);
            }
        }

        [Fact]
        public void ExtractVectorGivesUnitModes()
        {
            var x = new EIGEN_ExtractVector();
            // Asks for modes 0, 1 and 9; the 3 × 3 grid has only nine vertices, so index 9 lies
            // past the last mode.
            x.Params.Input[1].SetPersistentData(0, 1, 9);
            double[] v = Nums(Wired(x).Params.Output[0]), l = Nums(x.Params.Output[1]);
            // Mode 0 is constant, and nine equal entries have unit norm only at 1/3 each, since 9
            // · (1/3)² = 1; mode 1's squared entries must also sum to 1, and the first eigenvalue
            // is 0.
            Near(Enumerable.Repeat(1 / 3.0, 9).Concat(new[] { 1.0, 0 }), v.Take(9).Concat(new[] { v.Skip(9).Sum(u => u * u), l[0] }));
            // Index 9 yields no vector, so only 18 entries appear, yet its eigenvalue slot is
            // still filled, with NaN; mode 1's eigenvalue is positive.
            Assert.True(v.Length == 18 && l[1] > 0 && double.IsNaN(l[2]));
        }

        [Fact]
        public void ConsumersIgnoreOtherInput()
        {
            var doc = new GH_Document();
            // One instance of each consumer, all fed a plain mesh instead of an eigen system.
            GH_Component[] all = { new EIGEN_ExtractVector(), new EIGEN_ExtractSpectrum(), new EIGEN_VIZMesh(), new EIGEN_ApplyDisplacementSpectrum(), new EIGEN_ReconstructFromSpectrum(), new EIGEN_SpectrumFilter() };
            // The reconstructor gets a coefficient, so only the wrong input type can account for
            // empty output.
            all[4].Params.Input[1].SetPersistentData(1.0);
            foreach (var c in all)
            {
                c.Params.Input[0].SetPersistentData(new Mesh());
                Run.Solved(doc, c);
                // Every output must stay empty and no error may be raised: the wrong input is
                // passed over quietly.
                Assert.Empty(c.Params.Output.SelectMany(Run.Values).Concat(c.RuntimeMessages(GH_RuntimeMessageLevel.Error)));
            }
        }

        [Fact]
        public void SpectrumZeroIsRootAreaTimesCentroid()
        {
            // c0 = √area · centroid = 2 · (1, 1, 0)
            var s = Wired(new EIGEN_ExtractSpectrum());
            // Output 2 holds all nine z coefficients, each zero because the grid is flat.
            Near(new[] { 2.0, 2 }.Concat(new double[9]), new[] { Nums(s.Params.Output[0])[0], Nums(s.Params.Output[1])[0] }.Concat(Nums(s.Params.Output[2])));
        }

        [Fact]
        public void VisualizationDisplacesAndColours()
        {
            var viz = Wired(new EIGEN_VIZMesh());
            // Input 2 scales the displacement by 0.5, so a vertex with value v moves to z = v / 2.
            viz.Params.Input[2].SetPersistentData(0.5);
            // Expected colour at the lowest value for each mode; Color.Empty.ToArgb() is 0,
            // matching mode 0, which adds no vertex colours.
            Color[] want = { Color.Empty, Color.Blue, Color.Black, Color.White };
            for (int mode = 0; mode < 4; mode++)
            {
                viz.Params.Input[3].SetPersistentData(mode);
                viz.ExpireSolution(true);
                double[] v = Nums(viz.Params.Output[1]);
                Mesh m = (Mesh)Run.Values(viz.Params.Output[0])[0];
                int hi = Array.IndexOf(v, v.Max()), lo = Array.IndexOf(v, v.Min());
                // The values are normalised so the largest magnitude is 1, and the top vertex of
                // the flat grid rises by half its value.
                Assert.True(v.Max(Math.Abs) == 1 && Math.Abs(m.Vertices[hi].Z - v[hi] / 2) < 1e-6);
                Assert.Equal(want[mode].ToArgb(), mode == 0 ? m.VertexColors.Count : m.VertexColors[lo].ToArgb());
                // In mode 1 the top is also checked: red there, blue at the bottom.
                Assert.True(mode != 1 || m.VertexColors[hi].ToArgb() == Color.Red.ToArgb());
            }
            // the shared system keeps its modes
            Assert.NotEqual(1, ((REigenMesh)Run.Values(viz.Params.Input[0].Sources[0])[0]).EigenVector(1).U.Max(Math.Abs), 3);
        }

        [Fact]
        public void DisplaceByModeZeroLiftsUniformly()
        {
            var d = new EIGEN_ApplyDisplacementSpectrum();
            // Twelve coefficients, only the first set to 1, so mode 0 alone contributes.
            d.Params.Input[1].SetPersistentData(Enumerable.Range(0, 12).Select(k => (object)(k == 0 ? 1.0 : 0)).ToArray());
            d.Params.Input[2].SetPersistentData(0.5);
            Near(Enumerable.Repeat(1.0, 9), Nums(Wired(d).Params.Output[1]));
            // With 0.5 on input 2, every vertex lifts to z = 0.5.
            Near(Enumerable.Repeat(0.5, 9), Pts(d).Select(p => p.Z), 1e-6);
        }

        [Fact]
        public void ReconstructGivesTheMeshBack()
        {
            var r = new EIGEN_ReconstructFromSpectrum();
            // Nine coefficients of 1, one per mode of the 3 × 3 grid.
            r.Params.Input[1].SetPersistentData(Enumerable.Repeat((object)1.0, 9).ToArray());
            Point3d[] p = Pts(Wired(r, 2, 0.3));
            // A full reconstruction brings back the raised centre at (1, 1, 0.3) and the far
            // corner at (2, 2, 0).
            Assert.True(p[4].DistanceTo(new Point3d(1, 1, 0.3)) < 1e-6 && p[8].DistanceTo(new Point3d(2, 2, 0)) < 1e-6);
            // mode 0 alone: the area-weighted centroid
            r.Params.Input[1].SetPersistentData(1.0);
            r.ExpireSolution(true);
            // All points collapse onto one point at x = y = 1; its z is read from the result
            // rather than given, since the bump lifts the centroid.
            Assert.All(Pts(r), q => Assert.True(q.DistanceTo(new Point3d(1, 1, Pts(r)[0].Z)) < 1e-6));
        }

        [Fact]
        public void LowPassSmoothsABump()
        {
            // A 4 × 4 grid whose vertex 12 at (2, 2) is raised by 0.5.
            var f = Wired(new EIGEN_SpectrumFilter(), 4, 0.5);
            // With default settings the bump shrinks to a peak between 0.01 and 0.25.
            Assert.InRange(Pts(f).Max(p => Math.Abs(p.Z)), 0.01, 0.25);
            // With −3 on input 1 and 100 on input 2 the shape passes through unchanged: the bump
            // at vertex 12 and corner 24 come back exactly.
            f.Params.Input[1].SetPersistentData(-3);
            f.Params.Input[2].SetPersistentData(100);
            f.ExpireSolution(true);
            Assert.True(Pts(f)[12].DistanceTo(new Point3d(2, 2, 0.5)) < 1e-6 && Pts(f)[24].DistanceTo(new Point3d(4, 4, 0)) < 1e-6);
        }
    }
}
