// Stand-in for the host (RhinoCommon): curves (Rhino.Geometry) with the members project code calls.
// Every curve here is piecewise linear: vertices P[i] at increasing parameters T[i] (a degree-1 NURBS).
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    public enum PointContainment { Unset, Inside, Outside, Coincident }

    [Serializable]
    public abstract class Curve : GeometryBase
    {
        internal List<Point3d> P = new List<Point3d>();
        internal List<double> T = new List<double>();

        internal void SetVertices(IList<Point3d> pts, IList<double> ts) { P = new List<Point3d>(pts); T = new List<double>(ts); }
        internal static List<double> IndexParams(int n) { var t = new List<double>(n); for (int i = 0; i < n; i++) t.Add(i); return t; }
        /// <summary>A new curve of the same kind with the given vertices and parameters.</summary>
        internal abstract Curve Like(List<Point3d> pts, List<double> ts);

        public bool IsValid => P.Count >= 2 && T.Count == P.Count && T[0] < T[T.Count - 1];
        public Interval Domain
        {
            get => T.Count > 0 ? new Interval(T[0], T[T.Count - 1]) : Interval.Unset;
            set => SetDomain(value);
        }
        /// <summary>Linear reparameterisation onto an increasing interval.</summary>
        internal bool SetDomain(Interval d)
        {
            if (!d.IsIncreasing || T.Count < 2) return false;
            Remap(T, d);
            return true;
        }
        /// <summary>Maps increasing parameters linearly onto d, the ends exactly.</summary>
        internal static void Remap(IList<double> a, Interval d)
        {
            var old = new Interval(a[0], a[a.Count - 1]);
            for (int i = 0; i < a.Count; i++) a[i] = d.ParameterAt(old.NormalizedParameterAt(a[i]));
            a[0] = d.T0; a[a.Count - 1] = d.T1;
        }
        public Point3d PointAtStart => P[0];
        public Point3d PointAtEnd => P[P.Count - 1];
        public bool IsClosed => P.Count > 2 && P[0].DistanceTo(P[P.Count - 1]) <= RhinoMath.ZeroTolerance;

        internal int Span(double t) => Span(T, t);
        /// <summary>Span of increasing parameters a containing t (the one to the right at an interior one), clamped to the first/last span.</summary>
        internal static int Span(IList<double> a, double t)
        {
            int lo = 0, hi = a.Count - 2;
            while (lo < hi) { int mid = (lo + hi + 1) / 2; if (a[mid] <= t) lo = mid; else hi = mid - 1; }
            return lo;
        }
        public Point3d PointAt(double t)
        {
            if (P.Count == 1) return P[0];
            int i = Span(t);
            double s = (t - T[i]) / (T[i + 1] - T[i]);
            return P[i] + (P[i + 1] - P[i]) * s;
        }
        /// <summary>Unit tangent of the span at t (zero for a degenerate span).</summary>
        public Vector3d TangentAt(double t)
        {
            if (P.Count < 2) return Vector3d.Zero;
            int i = Span(t);
            var d = P[i + 1] - P[i];
            d.Unitize();
            return d;
        }
        public double GetLength()
        {
            double l = 0;
            for (int i = 1; i < P.Count; i++) l += P[i - 1].DistanceTo(P[i]);
            return l;
        }
        /// <summary>Parameter of the closest point (first one on ties).</summary>
        public bool ClosestPoint(Point3d testPoint, out double t)
        {
            t = RhinoMath.UnsetValue;
            if (P.Count == 0) return false;
            if (P.Count == 1) { t = T[0]; return true; }
            double best = double.MaxValue;
            for (int i = 0; i < P.Count - 1; i++)
            {
                var ln = new Line(P[i], P[i + 1]);
                double s = Math.Max(0, Math.Min(1, ln.ClosestParameter(testPoint)));
                double d = ln.PointAt(s).DistanceToSquared(testPoint);
                if (d < best) { best = d; t = T[i] + s * (T[i + 1] - T[i]); }
            }
            return true;
        }
        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(P);

        /// <summary>Two pieces at an interior parameter; null when t is not inside the domain.</summary>
        public Curve[] Split(double t)
        {
            if (!(t > T[0] && t < T[T.Count - 1])) return null;
            int i = Span(t);
            var q = PointAt(t);
            var p0 = P.GetRange(0, i + 1); var t0 = T.GetRange(0, i + 1);
            var p1 = new List<Point3d>(); var t1 = new List<double>();
            if (t == T[i]) { p1.Add(P[i]); t1.Add(T[i]); }
            else { p0.Add(q); t0.Add(t); p1.Add(q); t1.Add(t); }
            p1.AddRange(P.GetRange(i + 1, P.Count - i - 1)); t1.AddRange(T.GetRange(i + 1, T.Count - i - 1));
            return new[] { Like(p0, t0), Like(p1, t1) };
        }
        /// <summary>Reverses the direction; the domain [a,b] becomes [-b,-a].</summary>
        public bool Reverse()
        {
            P.Reverse(); T.Reverse();
            for (int i = 0; i < T.Count; i++) T[i] = -T[i];
            return true;
        }
        /// <summary>Parameter at an arc length from the start (clamped to the curve).</summary>
        internal double ParameterAtLength(double s)
        {
            if (s <= 0 || P.Count < 2) return T[0];
            for (int i = 0; i < P.Count - 1; i++)
            {
                double l = P[i].DistanceTo(P[i + 1]);
                if (s <= l && l > 0) return T[i] + (T[i + 1] - T[i]) * s / l;
                s -= l;
            }
            return T[T.Count - 1];
        }
        /// <summary>Parameters splitting the curve into segments of equal length; a closed curve does not repeat its start.</summary>
        public double[] DivideByCount(int segmentCount, bool includeEnds)
        {
            if (segmentCount < 1 || !IsValid) return null;
            double len = GetLength(); var r = new List<double>();
            int last = IsClosed ? segmentCount - 1 : segmentCount;
            for (int k = includeEnds ? 0 : 1; k <= (includeEnds ? last : segmentCount - 1); k++) r.Add(ParameterAtLength(len * k / segmentCount));
            return r.ToArray();
        }
        /// <summary>
        /// Where a point lies against this closed curve seen in a plane: Coincident within tolerance of the curve,
        /// otherwise Inside or Outside by the parity of crossings of a ray in the plane.
        /// </summary>
        public PointContainment Contains(Point3d testPoint, Plane plane, double tolerance)
        {
            if (!IsClosed) return PointContainment.Unset;
            plane.ClosestParameter(testPoint, out double x, out double y);
            var q = new Point3d(x, y, 0);
            bool inside = false;
            for (int i = 0; i < P.Count - 1; i++)
            {
                plane.ClosestParameter(P[i], out double x0, out double y0);
                plane.ClosestParameter(P[i + 1], out double x1, out double y1);
                if (new Line(new Point3d(x0, y0, 0), new Point3d(x1, y1, 0)).DistanceTo(q, true) <= tolerance) return PointContainment.Coincident;
                if ((y0 > y) != (y1 > y) && x < x0 + (y - y0) * (x1 - x0) / (y1 - y0)) inside = !inside;
            }
            return inside ? PointContainment.Inside : PointContainment.Outside;
        }
        public NurbsCurve ToNurbsCurve() => new NurbsCurve(P, T);
        public Curve DuplicateCurve() => Like(new List<Point3d>(P), new List<double>(T));
        public bool TryGetPolyline(out Polyline polyline) { polyline = new Polyline(P); return true; }
        /// <summary>Plane of a planar curve: Newell's normal of the vertices, origin at the start; false when they span no plane or leave it.</summary>
        public bool TryGetPlane(out Plane plane)
        {
            var n = Vector3d.Zero;
            for (int i = 0; i < P.Count; i++) { Point3d a = P[i], b = P[(i + 1) % P.Count]; n += new Vector3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y)); }
            plane = Plane.Unset;
            if (P.Count < 3 || n.Length <= RhinoMath.ZeroTolerance) return false;
            plane = new Plane(P[0], n);
            double tolerance = RhinoMath.SqrtEpsilon * (1 + GetLength());
            foreach (var p in P) if (Math.Abs(plane.DistanceTo(p)) > tolerance) return false;
            return true;
        }
        /// <summary>
        /// Polyline through the vertices (exact within any tolerance for these curves): a vertex closer than minimumLength to the
        /// last kept one is skipped (never the end), a span longer than maximumLength is split evenly.
        /// </summary>
        public PolylineCurve ToPolyline(double tolerance, double angleTolerance, double minimumLength, double maximumLength)
        {
            var pts = new List<Point3d> { P[0] };
            for (int i = 1; i < P.Count; i++)
            {
                var a = pts[pts.Count - 1];
                if (i < P.Count - 1 && a.DistanceTo(P[i]) < minimumLength) continue;
                int n = maximumLength > 0 ? Math.Max(1, (int)Math.Ceiling(a.DistanceTo(P[i]) / maximumLength)) : 1;
                for (int k = 1; k <= n; k++) pts.Add(a + (P[i] - a) * ((double)k / n));
            }
            return new PolylineCurve(pts);
        }
    }

    [Serializable]
    public class LineCurve : Curve
    {
        /// <summary>Domain [0, length].</summary>
        public LineCurve(Point3d from, Point3d to) { SetVertices(new[] { from, to }, new[] { 0.0, from.DistanceTo(to) }); }
        public LineCurve(Line line) : this(line.From, line.To) { }
        public LineCurve(Line line, double t0, double t1) { SetVertices(new[] { line.From, line.To }, new[] { t0, t1 }); }
        internal override Curve Like(List<Point3d> pts, List<double> ts) => new LineCurve(new Line(pts[0], pts[pts.Count - 1]), ts[0], ts[ts.Count - 1]);
    }

    [Serializable]
    public class PolylineCurve : Curve
    {
        /// <summary>Parameter i at point i.</summary>
        public PolylineCurve(IEnumerable<Point3d> points) { P = new List<Point3d>(points); T = IndexParams(P.Count); }
        public PolylineCurve(IEnumerable<Point3d> points, IEnumerable<double> parameters) { P = new List<Point3d>(points); T = new List<double>(parameters); }
        public int PointCount => P.Count;
        public Point3d Point(int index) => P[index];
        public Polyline ToPolyline() => new Polyline(P);
        internal override Curve Like(List<Point3d> pts, List<double> ts) => new PolylineCurve(pts, ts);
    }

    /// <summary>A degree-1 NURBS curve: control points are the vertices, knots their parameters.</summary>
    [Serializable]
    public class NurbsCurve : Curve
    {
        internal NurbsCurve(IEnumerable<Point3d> points, IEnumerable<double> parameters) { P = new List<Point3d>(points); T = new List<double>(parameters); }
        internal override Curve Like(List<Point3d> pts, List<double> ts) => new NurbsCurve(pts, ts);
    }

    /// <summary>A chain of segment curves. The stand-in builds none: project code only tests for one and reads its segments.</summary>
    [Serializable]
    public class PolyCurve : Curve
    {
        readonly List<Curve> segs = new List<Curve>();
        public int SegmentCount => segs.Count;
        public Curve SegmentCurve(int index) => index >= 0 && index < segs.Count ? segs[index] : null;
        internal override Curve Like(List<Point3d> pts, List<double> ts) => new PolylineCurve(pts, ts);
    }
}
