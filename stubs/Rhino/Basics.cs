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
    }
}

namespace Rhino.Collections
{
    /// <summary>A list of points (Polyline derives from it).</summary>
    public class Point3dList : List<Point3d>
    {
        /// <summary>
        /// Point3dList derives here from the framework's List&lt;Point3d&gt;, unlike RhinoCommon,
        /// where it derives from RhinoList&lt;Point3d&gt;, so the members it inherits are those of
        /// List.
        /// </summary>
        public Point3dList() { }
        public Point3dList(IEnumerable<Point3d> points) : base(points) { }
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
        /// <summary>Maps a normalized parameter (0 at T0, 1 at T1) into the interval.</summary>
        public double ParameterAt(double normalizedParameter) => (1.0 - normalizedParameter) * T0 + normalizedParameter * T1;
        /// <summary>Maps an interval value to its normalized parameter (0 at T0, 1 at T1).</summary>
        public double NormalizedParameterAt(double intervalParameter) =>
            T1 == T0 ? (intervalParameter == T0 ? 0.0 : RhinoMath.UnsetValue) : (intervalParameter - T0) / (T1 - T0);
        public bool IncludesParameter(double t) => Min <= t && t <= Max;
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
        public bool IsValid => Min.IsValid && Max.IsValid && Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;
        public void Union(Point3d p)
        {
            if (!p.IsValid) return;
            if (!IsValid) { Min = p; Max = p; return; }
            Min = new Point3d(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y), Math.Min(Min.Z, p.Z));
            Max = new Point3d(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y), Math.Max(Max.Z, p.Z));
        }
        public void Union(BoundingBox b) { if (b.IsValid) { Union(b.Min); Union(b.Max); } }
        public Vector3d Diagonal => Max - Min;
        public bool Contains(Point3d p) => IsValid && p.X >= Min.X && p.X <= Max.X && p.Y >= Min.Y && p.Y <= Max.Y && p.Z >= Min.Z && p.Z <= Max.Z;
        public void Inflate(double amount)
        {
            var d = new Vector3d(amount, amount, amount);
            Min -= d; Max += d;
        }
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
        public Box(BoundingBox bbox)
        {
            Plane = Plane.WorldXY;
            X = new Interval(bbox.Min.X, bbox.Max.X); Y = new Interval(bbox.Min.Y, bbox.Max.Y); Z = new Interval(bbox.Min.Z, bbox.Max.Z);
        }
        public bool IsValid => Plane.IsValid && X.IsValid && Y.IsValid && Z.IsValid && X.Length != 0 && Y.Length != 0 && Z.Length != 0;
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
        public bool Contains(Point3d p)
        {
            Plane.ClosestParameter(p, out double u, out double v);
            double w = (p - Plane.Origin) * Plane.ZAxis;
            return X.IncludesParameter(u) && Y.IncludesParameter(v) && Z.IncludesParameter(w);
        }
        public override string ToString() => $"Box {X} x {Y} x {Z}";
    }

    [Serializable]
    public struct Line
    {
        public Point3d From { get; set; }
        public Point3d To { get; set; }
        public Line(Point3d from, Point3d to) { From = from; To = to; }
        public double Length => From.DistanceTo(To);
        public Vector3d Direction => To - From;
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
        public override string ToString() => $"{From},{To}";
    }

    /// <summary>An ordered list of points; parameter i is at point i.</summary>
    [Serializable]
    public class Polyline : Rhino.Collections.Point3dList
    {
        /// <summary>
        /// This stub gives Polyline only its constructors; RhinoCommon's Polyline also has members
        /// such as Length and IsClosed.
        /// </summary>
        public Polyline() { }
        public Polyline(IEnumerable<Point3d> collection) : base(collection) { }
    }
}
