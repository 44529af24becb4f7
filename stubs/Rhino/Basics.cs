// Stand-in for the host (RhinoCommon): RhinoMath, Interval, BoundingBox, Box, Line, Polyline, Point3dList, with the members project code calls.
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino
{
    public static class RhinoMath
    {
        public const double UnsetValue = -1.23432101234321e+308;
        public const double ZeroTolerance = 2.3283064365386962890625e-10;
        public const double SqrtEpsilon = 1.490116119385e-8;
        public static bool IsValidDouble(double x) => x != UnsetValue && !double.IsNaN(x) && !double.IsInfinity(x);
        public static double ToRadians(double degrees) => degrees * Math.PI / 180.0;
        public static double ToDegrees(double radians) => radians * 180.0 / Math.PI;
        public static double Clamp(double value, double bound1, double bound2)
        {
            double lo = Math.Min(bound1, bound2), hi = Math.Max(bound1, bound2);
            return value < lo ? lo : value > hi ? hi : value;
        }
    }
}

namespace Rhino.Collections
{
    /// <summary>A list of points (Polyline derives from it).</summary>
    public class Point3dList : List<Point3d>
    {
        public Point3dList() { }
        public Point3dList(int capacity) : base(capacity) { }
        public Point3dList(IEnumerable<Point3d> points) : base(points) { }
        public void Add(double x, double y, double z) => Add(new Point3d(x, y, z));
        public Point3d First => this[0];
        public Point3d Last => this[Count - 1];
        public BoundingBox BoundingBox => new BoundingBox(this);
    }
}

namespace Rhino.Geometry
{
    [Serializable]
    public struct Interval : IEquatable<Interval>
    {
        public double T0 { get; set; }
        public double T1 { get; set; }
        public Interval(double t0, double t1) { T0 = t0; T1 = t1; }
        public static Interval Unset => new Interval(RhinoMath.UnsetValue, RhinoMath.UnsetValue);
        public double Min => Math.Min(T0, T1);
        public double Max => Math.Max(T0, T1);
        public double Length => T1 - T0;
        public double Mid => 0.5 * (T0 + T1);
        public bool IsValid => RhinoMath.IsValidDouble(T0) && RhinoMath.IsValidDouble(T1);
        public bool IsIncreasing => IsValid && T0 < T1;
        public bool IsDecreasing => IsValid && T0 > T1;
        public bool IsSingleton => IsValid && T0 == T1;
        /// <summary>Maps a normalized parameter (0 at T0, 1 at T1) into the interval.</summary>
        public double ParameterAt(double normalizedParameter) => (1.0 - normalizedParameter) * T0 + normalizedParameter * T1;
        /// <summary>Maps an interval value to its normalized parameter (0 at T0, 1 at T1).</summary>
        public double NormalizedParameterAt(double intervalParameter) =>
            T1 == T0 ? (intervalParameter == T0 ? 0.0 : RhinoMath.UnsetValue) : (intervalParameter - T0) / (T1 - T0);
        public bool IncludesParameter(double t) => Min <= t && t <= Max;
        public bool IncludesParameter(double t, bool strict) => strict ? (Min < t && t < Max) : IncludesParameter(t);
        public void Swap() { double t = T0; T0 = T1; T1 = t; }
        public void MakeIncreasing() { if (T0 > T1) Swap(); }
        public void Grow(double value)
        {
            if (!RhinoMath.IsValidDouble(value)) return;
            if (!IsValid) { T0 = T1 = value; return; }
            if (IsDecreasing) { Swap(); }
            if (value < T0) T0 = value; else if (value > T1) T1 = value;
        }
        public static bool operator ==(Interval a, Interval b) => a.T0 == b.T0 && a.T1 == b.T1;
        public static bool operator !=(Interval a, Interval b) => !(a == b);
        public bool Equals(Interval o) => this == o;
        public override bool Equals(object o) => o is Interval i && this == i;
        public override int GetHashCode() => T0.GetHashCode() ^ (T1.GetHashCode() * 397);
        public override string ToString() => FormattableString.Invariant($"{T0},{T1}");
    }

    [Serializable]
    public struct BoundingBox
    {
        public Point3d Min { get; set; }
        public Point3d Max { get; set; }
        public BoundingBox(Point3d min, Point3d max) { Min = min; Max = max; }
        public BoundingBox(double minX, double minY, double minZ, double maxX, double maxY, double maxZ)
        { Min = new Point3d(minX, minY, minZ); Max = new Point3d(maxX, maxY, maxZ); }
        public BoundingBox(IEnumerable<Point3d> points)
        {
            Min = Point3d.Unset; Max = Point3d.Unset;
            foreach (var p in points) Union(p);
        }
        /// <summary>An invalid (empty) box: min greater than max.</summary>
        public static BoundingBox Empty => new BoundingBox(new Point3d(1, 0, 0), new Point3d(-1, 0, 0));
        public static BoundingBox Unset => new BoundingBox(Point3d.Unset, Point3d.Unset);
        public bool IsValid => Min.IsValid && Max.IsValid && Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;
        public Point3d Center => 0.5 * (Min + Max);
        public Vector3d Diagonal => Max - Min;
        public double Volume => IsValid ? Diagonal.X * Diagonal.Y * Diagonal.Z : 0.0;
        public void Union(Point3d p)
        {
            if (!p.IsValid) return;
            if (!IsValid) { Min = p; Max = p; return; }
            Min = new Point3d(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y), Math.Min(Min.Z, p.Z));
            Max = new Point3d(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y), Math.Max(Max.Z, p.Z));
        }
        public void Union(BoundingBox b) { if (b.IsValid) { Union(b.Min); Union(b.Max); } }
        public static BoundingBox Union(BoundingBox a, BoundingBox b) { a.Union(b); return a; }
        public bool Contains(Point3d p) => Contains(p, false);
        public bool Contains(Point3d p, bool strict) => IsValid && (strict
            ? (p.X > Min.X && p.X < Max.X && p.Y > Min.Y && p.Y < Max.Y && p.Z > Min.Z && p.Z < Max.Z)
            : (p.X >= Min.X && p.X <= Max.X && p.Y >= Min.Y && p.Y <= Max.Y && p.Z >= Min.Z && p.Z <= Max.Z));
        public void Inflate(double amount)
        {
            var d = new Vector3d(amount, amount, amount);
            Min -= d; Max += d;
        }
        /// <summary>Corners: the four at Min.Z counter-clockwise from Min, then the four at Max.Z.</summary>
        public Point3d[] GetCorners() => new[] {
            new Point3d(Min.X, Min.Y, Min.Z), new Point3d(Max.X, Min.Y, Min.Z), new Point3d(Max.X, Max.Y, Min.Z), new Point3d(Min.X, Max.Y, Min.Z),
            new Point3d(Min.X, Min.Y, Max.Z), new Point3d(Max.X, Min.Y, Max.Z), new Point3d(Max.X, Max.Y, Max.Z), new Point3d(Min.X, Max.Y, Max.Z) };
        public override string ToString() => $"{Min} - {Max}";
    }

    /// <summary>An oriented box: a plane and three intervals along its axes.</summary>
    [Serializable]
    public struct Box
    {
        public Plane Plane { get; set; }
        public Interval X { get; set; }
        public Interval Y { get; set; }
        public Interval Z { get; set; }
        public Box(Plane basePlane, Interval xSize, Interval ySize, Interval zSize) { Plane = basePlane; X = xSize; Y = ySize; Z = zSize; }
        public Box(BoundingBox bbox)
        {
            Plane = Plane.WorldXY;
            X = new Interval(bbox.Min.X, bbox.Max.X); Y = new Interval(bbox.Min.Y, bbox.Max.Y); Z = new Interval(bbox.Min.Z, bbox.Max.Z);
        }
        public static Box Empty => new Box(Plane.WorldXY, new Interval(0, 0), new Interval(0, 0), new Interval(0, 0));
        public bool IsValid => Plane.IsValid && X.IsValid && Y.IsValid && Z.IsValid && X.Length != 0 && Y.Length != 0 && Z.Length != 0;
        public Point3d Center => PointAt(0.5, 0.5, 0.5);
        public double Volume => Math.Abs(X.Length * Y.Length * Z.Length);
        /// <summary>Point at normalized parameters (0..1 across each interval).</summary>
        public Point3d PointAt(double x, double y, double z) => Plane.PointAt(X.ParameterAt(x), Y.ParameterAt(y), Z.ParameterAt(z));
        public Point3d[] GetCorners()
        {
            var c = new Point3d[8];
            for (int k = 0; k < 2; k++)
            {
                c[4 * k + 0] = PointAt(0, 0, k); c[4 * k + 1] = PointAt(1, 0, k);
                c[4 * k + 2] = PointAt(1, 1, k); c[4 * k + 3] = PointAt(0, 1, k);
            }
            return c;
        }
        public BoundingBox BoundingBox => new BoundingBox(GetCorners());
        public bool Contains(Point3d p) => Contains(p, false);
        public bool Contains(Point3d p, bool strict)
        {
            Plane.ClosestParameter(p, out double u, out double v);
            double w = (p - Plane.Origin) * Plane.ZAxis;
            return X.IncludesParameter(u, strict) && Y.IncludesParameter(v, strict) && Z.IncludesParameter(w, strict);
        }
        public override string ToString() => $"Box {X} x {Y} x {Z}";
    }

    [Serializable]
    public struct Line : IEquatable<Line>
    {
        public Point3d From { get; set; }
        public Point3d To { get; set; }
        public Line(Point3d from, Point3d to) { From = from; To = to; }
        public Line(double x0, double y0, double z0, double x1, double y1, double z1) { From = new Point3d(x0, y0, z0); To = new Point3d(x1, y1, z1); }
        public Line(Point3d start, Vector3d span) { From = start; To = start + span; }
        public bool IsValid => From.IsValid && To.IsValid && From != To;
        public double Length => From.DistanceTo(To);
        public Vector3d Direction => To - From;
        public Vector3d UnitTangent { get { var d = Direction; d.Unitize(); return d; } }
        public Point3d PointAt(double t) => From + (To - From) * t;
        /// <summary>Parameter (0 at From, 1 at To) of the closest point on the infinite line.</summary>
        public double ClosestParameter(Point3d p)
        {
            var d = Direction; double l2 = d.SquareLength;
            return l2 > 0 ? ((p - From) * d) / l2 : 0.0;
        }
        public Point3d ClosestPoint(Point3d p, bool limitToFiniteSegment)
        {
            double t = ClosestParameter(p);
            if (limitToFiniteSegment) t = Math.Max(0, Math.Min(1, t));
            return PointAt(t);
        }
        public double DistanceTo(Point3d p, bool limitToFiniteSegment) => ClosestPoint(p, limitToFiniteSegment).DistanceTo(p);
        public void Flip() { var t = From; From = To; To = t; }
        public BoundingBox BoundingBox => new BoundingBox(new[] { From, To });
        public NurbsCurve ToNurbsCurve() => new LineCurve(this).ToNurbsCurve();
        public static bool operator ==(Line a, Line b) => a.From == b.From && a.To == b.To;
        public static bool operator !=(Line a, Line b) => !(a == b);
        public bool Equals(Line o) => this == o;
        public override bool Equals(object o) => o is Line l && this == l;
        public override int GetHashCode() => From.GetHashCode() ^ (To.GetHashCode() * 397);
        public override string ToString() => $"{From},{To}";
    }

    /// <summary>An ordered list of points; parameter i is at point i.</summary>
    [Serializable]
    public class Polyline : Rhino.Collections.Point3dList
    {
        public Polyline() { }
        public Polyline(int initialCapacity) : base(initialCapacity) { }
        public Polyline(IEnumerable<Point3d> collection) : base(collection) { }
        public bool IsValid => Count >= 2;
        public bool IsClosed => Count > 2 && this[0] == this[Count - 1];
        public int SegmentCount => Math.Max(0, Count - 1);
        public double Length
        {
            get { double l = 0; for (int i = 1; i < Count; i++) l += this[i - 1].DistanceTo(this[i]); return l; }
        }
        public Line SegmentAt(int index) => new Line(this[index], this[index + 1]);
        public Line[] GetSegments()
        {
            var s = new Line[SegmentCount];
            for (int i = 0; i < s.Length; i++) s[i] = SegmentAt(i);
            return s;
        }
        public Point3d PointAt(double t)
        {
            if (Count == 0) return Point3d.Unset;
            if (Count == 1) return this[0];
            int i = Math.Max(0, Math.Min(Count - 2, (int)Math.Floor(t)));
            return SegmentAt(i).PointAt(t - i);
        }
        public double ClosestParameter(Point3d p)
        {
            if (Count < 2) return 0;
            double best = double.MaxValue, bt = 0;
            for (int i = 0; i < Count - 1; i++)
            {
                var s = SegmentAt(i);
                double t = Math.Max(0, Math.Min(1, s.ClosestParameter(p)));
                double d = s.PointAt(t).DistanceToSquared(p);
                if (d < best) { best = d; bt = i + t; }
            }
            return bt;
        }
        public Point3d ClosestPoint(Point3d p) => PointAt(ClosestParameter(p));
        public Point3d CenterPoint()
        {
            var c = new Point3d(); int n = IsClosed ? Count - 1 : Count;
            for (int i = 0; i < n; i++) c += this[i];
            return n > 0 ? c / n : Point3d.Unset;
        }
        public Polyline Duplicate() => new Polyline(this);
        public PolylineCurve ToPolylineCurve() => new PolylineCurve(this);
        public NurbsCurve ToNurbsCurve() => new PolylineCurve(this).ToNurbsCurve();
    }
}
