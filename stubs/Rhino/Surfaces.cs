// Stand-in for the host (RhinoCommon): Surface, NurbsSurface, Brep, BrepFace (Rhino.Geometry), with the members project code calls.
// A surface here is a grid of points G[i,j] at parameters U[i], V[j], bilinear in each cell (a degree-1 NURBS surface).
using System;
using System.Collections;
using System.Collections.Generic;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    [Serializable]
    public abstract class Surface : GeometryBase
    {
        internal abstract NurbsSurface Grid { get; }
        public Interval Domain(int direction) { var g = Grid; var a = direction == 0 ? g.U : g.V; return new Interval(a[0], a[a.Length - 1]); }
        /// <summary>Linear reparameterisation of one direction onto an increasing interval.</summary>
        public bool SetDomain(int direction, Interval domain)
        {
            if (!domain.IsIncreasing || (direction != 0 && direction != 1)) return false;
            Curve.Remap(direction == 0 ? Grid.U : Grid.V, domain);
            return true;
        }
        public Point3d PointAt(double u, double v) { Grid.Eval(u, v, out var p, out _, out _); return p; }
        /// <summary>Frame with its X axis along the u derivative and its Z axis along the normal.</summary>
        public bool FrameAt(double u, double v, out Plane frame)
        {
            Grid.Eval(u, v, out var p, out var du, out var dv);
            frame = new Plane(p, du, dv);
            return frame.IsValid;
        }
        /// <summary>Parameters of the closest point: the best over all cells, each found by clamped Gauss-Newton steps.</summary>
        public bool ClosestPoint(Point3d testPoint, out double u, out double v)
        {
            var g = Grid; double best = double.MaxValue; u = g.U[0]; v = g.V[0];
            for (int i = 0; i + 1 < g.U.Length; i++)
                for (int j = 0; j + 1 < g.V.Length; j++)
                {
                    double a = 0.5, b = 0.5;
                    for (int it = 0; it < 30; it++)
                    {
                        g.CellEval(i, j, a, b, out var p, out var da, out var db);
                        var r = testPoint - p;
                        double m11 = da * da, m12 = da * db, m22 = db * db, r1 = r * da, r2 = r * db;
                        double det = m11 * m22 - m12 * m12;
                        double sa, sb;
                        if (Math.Abs(det) > 1e-30) { sa = (r1 * m22 - r2 * m12) / det; sb = (m11 * r2 - m12 * r1) / det; }
                        else { sa = m11 > 0 ? r1 / m11 : 0; sb = m22 > 0 ? r2 / m22 : 0; }
                        double na = Math.Max(0, Math.Min(1, a + sa)), nb = Math.Max(0, Math.Min(1, b + sb));
                        if (Math.Abs(na - a) < 1e-12 && Math.Abs(nb - b) < 1e-12) break;
                        a = na; b = nb;
                    }
                    g.CellEval(i, j, a, b, out var q, out _, out _);
                    double d = q.DistanceToSquared(testPoint);
                    if (d < best) { best = d; u = g.U[i] + a * (g.U[i + 1] - g.U[i]); v = g.V[j] + b * (g.V[j + 1] - g.V[j]); }
                }
            return true;
        }
        /// <summary>Direction 0: the curve along u at v = constant; direction 1: along v at u = constant.</summary>
        public Curve IsoCurve(int direction, double constant)
        {
            var g = Grid; var pts = new List<Point3d>();
            var ps = direction == 0 ? g.U : g.V;
            foreach (double s in ps) pts.Add(direction == 0 ? PointAt(s, constant) : PointAt(constant, s));
            return new NurbsCurve(pts, ps);
        }
        public NurbsSurface ToNurbsSurface() => Grid.Copy();
        public override BoundingBox GetBoundingBox(bool accurate) { var b = BoundingBox.Empty; foreach (var p in Grid.G) b.Union(p); return b; }
    }

    /// <summary>A degree-1 NURBS surface: the control points are the grid, the knots its parameters.</summary>
    [Serializable]
    public class NurbsSurface : Surface
    {
        internal Point3d[,] G; internal double[] U, V;
        internal NurbsSurface(Point3d[,] grid, double[] u, double[] v) { G = grid; U = u; V = v; }
        internal override NurbsSurface Grid => this;
        internal NurbsSurface Copy() => new NurbsSurface((Point3d[,])G.Clone(), (double[])U.Clone(), (double[])V.Clone());

        /// <summary>Point and derivatives (per unit cell parameter) in cell (i,j) at local a,b in 0..1.</summary>
        internal void CellEval(int i, int j, double a, double b, out Point3d p, out Vector3d da, out Vector3d db)
        {
            Point3d p00 = G[i, j], p10 = G[i + 1, j], p01 = G[i, j + 1], p11 = G[i + 1, j + 1];
            p = (1 - a) * (1 - b) * p00 + a * (1 - b) * p10 + (1 - a) * b * p01 + a * b * p11;
            da = (1 - b) * (p10 - p00) + b * (p11 - p01);
            db = (1 - a) * (p01 - p00) + a * (p11 - p10);
        }
        internal void Eval(double u, double v, out Point3d p, out Vector3d du, out Vector3d dv)
        {
            int i = Curve.Span(U, u), j = Curve.Span(V, v);
            double hu = U[i + 1] - U[i], hv = V[j + 1] - V[j];
            CellEval(i, j, (u - U[i]) / hu, (v - V[j]) / hv, out p, out var da, out var db);
            du = da / hu; dv = db / hv;
        }
        internal static double[] Steps(int n, double length) { var a = new double[n]; for (int i = 0; i < n; i++) a[i] = length * i / (n - 1); return a; }
        /// <summary>The planar patch with corner1 at (0,0), corner2 at (1,0), corner3 at (1,1) and corner4 at (0,1).</summary>
        public static NurbsSurface CreateFromCorners(Point3d corner1, Point3d corner2, Point3d corner3, Point3d corner4)
        {
            var g = new Point3d[2, 2]; g[0, 0] = corner1; g[1, 0] = corner2; g[1, 1] = corner3; g[0, 1] = corner4;
            return new NurbsSurface(g, Steps(2, corner1.DistanceTo(corner2)), Steps(2, corner1.DistanceTo(corner4)));
        }
    }

    [Serializable]
    public class BrepFace : Surface
    {
        internal readonly NurbsSurface S;
        internal BrepFace(NurbsSurface s) { S = s; }
        internal override NurbsSurface Grid => S;
    }

    /// <summary>Faces given as grid surfaces.</summary>
    [Serializable]
    public class Brep : GeometryBase
    {
        internal readonly List<BrepFace> F = new List<BrepFace>();
        public Brep() { Faces = new BrepFaceList(this); }
        public BrepFaceList Faces { get; }
        public override BoundingBox GetBoundingBox(bool accurate) { var b = BoundingBox.Empty; foreach (var f in F) b.Union(f.GetBoundingBox(accurate)); return b; }

        public static Brep CreateFromSurface(Surface surface) { var b = new Brep(); b.F.Add(new BrepFace(surface.ToNurbsSurface())); return b; }
        /// <summary>Six planar faces, normals pointing out of the box.</summary>
        public static Brep CreateFromBox(Box box)
        {
            if (!box.IsValid) return null;
            var c = box.GetCorners();
            var b = new Brep();
            int[,] q = { { 0, 3, 2, 1 }, { 4, 5, 6, 7 }, { 0, 1, 5, 4 }, { 1, 2, 6, 5 }, { 2, 3, 7, 6 }, { 3, 0, 4, 7 } };
            for (int k = 0; k < 6; k++) b.F.Add(new BrepFace(NurbsSurface.CreateFromCorners(c[q[k, 0]], c[q[k, 1]], c[q[k, 2]], c[q[k, 3]])));
            return b;
        }
        public static Brep CreateFromBox(BoundingBox box) => CreateFromBox(new Box(box));

        /// <summary>
        /// A Coons patch bounded by 2 to 4 curves chained end to end (each turned to start where the previous one ends).
        /// Edges: curve 0 at v = 0, curve 1 at u = 1, curve 2 (reversed) at v = 1, curve 3 (reversed) at u = 0; three curves
        /// leave the u = 0 edge collapsed to a point; two curves are joined by straight sides. Domains are [0,1].
        /// </summary>
        public static Brep CreateEdgeSurface(IEnumerable<Curve> curves)
        {
            var cs = new List<Curve>();
            foreach (var c in curves) if (c != null && c.IsValid) cs.Add(c.DuplicateCurve());
            if (cs.Count < 2 || cs.Count > 4) return null;
            if (cs.Count == 2)
            {
                if (cs[1].PointAtStart.DistanceTo(cs[0].PointAtStart) + cs[1].PointAtEnd.DistanceTo(cs[0].PointAtEnd) >
                    cs[1].PointAtEnd.DistanceTo(cs[0].PointAtStart) + cs[1].PointAtStart.DistanceTo(cs[0].PointAtEnd)) cs[1].Reverse();
                var r = new LineCurve(cs[0].PointAtEnd, cs[1].PointAtEnd); var l = new LineCurve(cs[0].PointAtStart, cs[1].PointAtStart);
                return Coons(cs[0], r, cs[1], l);
            }
            for (int k = 1; k < cs.Count; k++)
            {
                var e = cs[k - 1].PointAtEnd;
                if (cs[k].PointAtEnd.DistanceTo(e) < cs[k].PointAtStart.DistanceTo(e)) cs[k].Reverse();
            }
            var top = cs[2]; top.Reverse();
            Curve left;
            if (cs.Count == 4) { left = cs[3]; left.Reverse(); }
            else left = new LineCurve(new Line(cs[0].PointAtStart, cs[0].PointAtStart), 0, 1);
            return Coons(cs[0], cs[1], top, left);
        }

        static double[] NormalizedParams(Curve c)
        {
            var d = c.Domain; var a = new double[c.T.Count];
            for (int i = 0; i < a.Length; i++) a[i] = d.NormalizedParameterAt(c.T[i]);
            return a;
        }
        static double[] Merge(double[] a, double[] b)
        {
            var s = new SortedSet<double>(a); foreach (var x in b) s.Add(x);
            var r = new List<double>(); foreach (var x in s) if (r.Count == 0 || x - r[r.Count - 1] > 1e-12) r.Add(x);
            r[0] = 0; r[r.Count - 1] = 1; return r.ToArray();
        }
        /// <summary>S(u,v) = (1-v)B(u) + vT(u) + (1-u)L(v) + uR(v) - bilinear corners; exact on the grid of all edge vertices.</summary>
        static Brep Coons(Curve bottom, Curve right, Curve top, Curve left)
        {
            Point3d at(Curve c, double s) => c.PointAt(c.Domain.ParameterAt(s));
            var us = Merge(NormalizedParams(bottom), NormalizedParams(top));
            var vs = Merge(NormalizedParams(left), NormalizedParams(right));
            Point3d p00 = at(bottom, 0), p10 = at(bottom, 1), p01 = at(top, 0), p11 = at(top, 1);
            var g = new Point3d[us.Length, vs.Length];
            for (int i = 0; i < us.Length; i++)
                for (int j = 0; j < vs.Length; j++)
                {
                    double u = us[i], v = vs[j];
                    var s = (1 - v) * (Vector3d)at(bottom, u) + v * (Vector3d)at(top, u) + (1 - u) * (Vector3d)at(left, v) + u * (Vector3d)at(right, v)
                        - ((1 - u) * (1 - v) * (Vector3d)p00 + u * (1 - v) * (Vector3d)p10 + (1 - u) * v * (Vector3d)p01 + u * v * (Vector3d)p11);
                    g[i, j] = (Point3d)s;
                }
            var b = new Brep(); b.F.Add(new BrepFace(new NurbsSurface(g, us, vs))); return b;
        }

        public Point3d ClosestPoint(Point3d testPoint)
        {
            double best = double.MaxValue; var r = Point3d.Unset;
            foreach (var f in F)
            {
                f.ClosestPoint(testPoint, out double u, out double v);
                var p = f.PointAt(u, v); double d = p.DistanceToSquared(testPoint);
                if (d < best) { best = d; r = p; }
            }
            return r;
        }

        /// <summary>
        /// Inside test by ray parity: rays in three fixed skew directions are intersected with the faces (each grid cell as two
        /// triangles) and the majority of the parities decides. A point within tolerance of the surface counts as inside unless strictlyIn.
        /// </summary>
        public bool IsPointInside(Point3d point, double tolerance, bool strictlyIn)
        {
            if (F.Count == 0) return false;
            if (ClosestPoint(point).DistanceTo(point) <= tolerance) return !strictlyIn;
            var dirs = new[] { new Vector3d(0.5773, 0.5211, 0.6287), new Vector3d(-0.3119, 0.8123, -0.4927), new Vector3d(0.7071, -0.6011, -0.3727) };
            int votes = 0;
            foreach (var d in dirs)
            {
                int hits = 0;
                foreach (var f in F)
                {
                    var g = f.S.G;
                    for (int i = 0; i + 1 < g.GetLength(0); i++)
                        for (int j = 0; j + 1 < g.GetLength(1); j++)
                        {
                            if (RayHitsTriangle(point, d, g[i, j], g[i + 1, j], g[i + 1, j + 1])) hits++;
                            if (RayHitsTriangle(point, d, g[i, j], g[i + 1, j + 1], g[i, j + 1])) hits++;
                        }
                }
                if (hits % 2 == 1) votes++;
            }
            return votes >= 2;
        }
        /// <summary>Möller–Trumbore: does the ray o + t d (t &gt; 0) cross triangle abc? Edges count half-open to avoid double hits.</summary>
        static bool RayHitsTriangle(Point3d o, Vector3d d, Point3d a, Point3d b, Point3d c)
        {
            Vector3d e1 = b - a, e2 = c - a, p = Vector3d.CrossProduct(d, e2);
            double det = e1 * p;
            if (Math.Abs(det) < 1e-300) return false;
            var s = o - a; double u = (s * p) / det;
            if (u < 0 || u >= 1) return false;
            var q = Vector3d.CrossProduct(s, e1); double v = (d * q) / det;
            if (v < 0 || u + v >= 1) return false;
            return (e2 * q) / det > 0;
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public class BrepFaceList : IEnumerable<BrepFace>
    {
        readonly Brep b;
        internal BrepFaceList(Brep brep) { b = brep; }
        public int Count => b.F.Count;
        public BrepFace this[int index] => b.F[index];
        public IEnumerator<BrepFace> GetEnumerator() => b.F.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => b.F.GetEnumerator();
    }
}
