// Stand-in for the host (RhinoCommon): Rhino.Geometry.Intersect, curve/curve intersection of the piecewise-linear curves.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Geometry.Intersect
{

    /// <summary>One curve/curve intersection: a point, or an overlap with its parameter ranges on both curves.</summary>
    public class IntersectionEvent
    {
        /// <summary>
        /// This event has no IsPoint or PointB2, unlike RhinoCommon's IntersectionEvent; for an
        /// overlap, only PointA2 gives the far end, and that end lies on curve A.
        /// </summary>
        public bool IsOverlap { get; internal set; }
        public Point3d PointA { get; internal set; }
        public Point3d PointB { get; internal set; }
        public Point3d PointA2 { get; internal set; }
        public double ParameterA { get; internal set; }
        public double ParameterB { get; internal set; }
        public Interval OverlapA { get; internal set; }
        public Interval OverlapB { get; internal set; }
    }

    /// <summary>
    /// This stub offers only enumeration; RhinoCommon's CurveIntersections also gives Count and an
    /// indexer.
    /// </summary>
    public class CurveIntersections : IEnumerable<IntersectionEvent>
    {
        internal readonly List<IntersectionEvent> E = new List<IntersectionEvent>();
        public IEnumerator<IntersectionEvent> GetEnumerator() => E.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => E.GetEnumerator();
    }

    public static class Intersection
    {
        /// <summary>
        /// Segment by segment: points where the curves come within tolerance, and overlaps where parallel segments lie within
        /// tolerance over more than overlapTolerance. Events are sorted by ParameterA; repeats at shared vertices are merged.
        /// </summary>
        public static CurveIntersections CurveCurve(Curve curveA, Curve curveB, double tolerance, double overlapTolerance)
        {
            var r = new CurveIntersections();
            if (curveA == null || curveB == null) return r;
            var A = curveA.P; var TA = curveA.T; var B = curveB.P; var TB = curveB.T;
            double tol = Math.Max(tolerance, RhinoMath.ZeroTolerance);
            for (int i = 0; i + 1 < A.Count; i++)
                for (int j = 0; j + 1 < B.Count; j++)
                {
                    Point3d a0 = A[i], a1 = A[i + 1], b0 = B[j], b1 = B[j + 1];
                    Vector3d da = a1 - a0, db = b1 - b0;
                    double la = da.Length, lb = db.Length;
                    if (la == 0 || lb == 0) continue;
                    double pa(double s) => TA[i] + s * (TA[i + 1] - TA[i]);
                    double pb(double s) => TB[j] + s * (TB[j + 1] - TB[j]);
                    var cross = Vector3d.CrossProduct(da, db);
                    var lineA = new Line(a0, a1); var lineB = new Line(b0, b1);
                    if (cross.Length <= 1e-9 * la * lb && lineB.DistanceTo(a0, false) <= tol)
                    {
                        // parallel and collinear within tolerance: the common stretch, measured along A
                        double s0 = lineA.ClosestParameter(b0), s1 = lineA.ClosestParameter(b1);
                        double lo = Math.Max(0, Math.Min(s0, s1)), hi = Math.Min(1, Math.Max(s0, s1));
                        if (hi < lo - tol / la) continue;
                        if ((hi - lo) * la > Math.Max(overlapTolerance, tol))
                        {
                            var p0 = lineA.PointAt(lo); var p1 = lineA.PointAt(hi);
                            double u0 = Math.Max(0, Math.Min(1, lineB.ClosestParameter(p0))), u1 = Math.Max(0, Math.Min(1, lineB.ClosestParameter(p1)));
                            r.E.Add(new IntersectionEvent { IsOverlap = true, PointA = p0, PointA2 = p1, PointB = lineB.PointAt(u0),
                                ParameterA = pa(lo), ParameterB = pb(u0), OverlapA = new Interval(pa(lo), pa(hi)), OverlapB = new Interval(pb(u0), pb(u1)) });
                        }
                        else
                        {
                            double s = Math.Max(0, Math.Min(1, 0.5 * (lo + hi))); var p = lineA.PointAt(s);
                            double u = Math.Max(0, Math.Min(1, lineB.ClosestParameter(p)));
                            AddPoint(r, p, lineB.PointAt(u), pa(s), pb(u), tol);
                        }
                        continue;
                    }
                    SegmentClosest(a0, da, b0, db, out double sa, out double sb);
                    var qa = a0 + da * sa; var qb = b0 + db * sb;
                    if (qa.DistanceTo(qb) <= tol) AddPoint(r, qa, qb, pa(sa), pb(sb), tol);
                }
            r.E.Sort((x, y) => x.ParameterA.CompareTo(y.ParameterA));
            return r;
        }

        static void AddPoint(CurveIntersections r, Point3d pA, Point3d pB, double tA, double tB, double tol)
        {
            foreach (var e in r.E)
                if (!e.IsOverlap && e.PointA.DistanceTo(pA) <= tol && e.PointB.DistanceTo(pB) <= tol) return;
                else if (e.IsOverlap && new Line(e.PointA, e.PointA2).DistanceTo(pA, true) <= tol) return;
            r.E.Add(new IntersectionEvent { PointA = pA, PointB = pB, PointA2 = pA, ParameterA = tA, ParameterB = tB,
                OverlapA = new Interval(tA, tA), OverlapB = new Interval(tB, tB) });
        }

        /// <summary>Closest points of two segments a0 + s da and b0 + t db, s and t in 0..1.</summary>
        static void SegmentClosest(Point3d a0, Vector3d da, Point3d b0, Vector3d db, out double s, out double t)
        {
            var w = a0 - b0;
            double a = da * da, b = da * db, c = db * db, d = da * w, e = db * w, den = a * c - b * b;
            s = den > 1e-300 ? Math.Max(0, Math.Min(1, (b * e - c * d) / den)) : 0;
            t = (b * s + e) / c;
            if (t < 0) { t = 0; s = Math.Max(0, Math.Min(1, -d / a)); }
            else if (t > 1) { t = 1; s = Math.Max(0, Math.Min(1, (b - d) / a)); }
        }
    }
}
