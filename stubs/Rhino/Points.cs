// Stand-in for the host (RhinoCommon): points and vectors (Rhino.Geometry), with the members project code calls.
using System;

namespace Rhino.Geometry
{
    /// <summary>
    /// Double- and float-precision points and vectors built as plain value types, with
    /// component-wise arithmetic, a dot product through `*` between two vectors, exact component
    /// equality, invariant-culture "X,Y,Z" text, and `Unset`/`IsValid` that rest on `RhinoMath`.
    /// </summary>
    [Serializable]
    public struct Point3d : IEquatable<Point3d>
    {
        public double X, Y, Z;
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Point3d(Point3f p) { X = p.X; Y = p.Y; Z = p.Z; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public static Point3d Unset => new Point3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);
        public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);
        public double DistanceTo(Point3d p) => Math.Sqrt(DistanceToSquared(p));
        public double DistanceToSquared(Point3d p) { double dx = X - p.X, dy = Y - p.Y, dz = Z - p.Z; return dx * dx + dy * dy + dz * dz; }

        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator +(Point3d a, Point3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator *(Point3d p, double t) => new Point3d(p.X * t, p.Y * t, p.Z * t);
        public static Point3d operator *(double t, Point3d p) => new Point3d(p.X * t, p.Y * t, p.Z * t);
        public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public static implicit operator Point3d(Point3f p) => new Point3d(p.X, p.Y, p.Z);
        public static explicit operator Point3d(Vector3d v) => new Point3d(v.X, v.Y, v.Z);
        public bool Equals(Point3d p) => this == p;
        public override bool Equals(object o) => o is Point3d p && this == p;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
    }

    [Serializable]
    public struct Point3f : IEquatable<Point3f>
    {
        public float X, Y, Z;
        public Point3f(float x, float y, float z) { X = x; Y = y; Z = z; }
        public static bool operator ==(Point3f a, Point3f b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3f a, Point3f b) => !(a == b);
        public static explicit operator Point3f(Point3d p) => new Point3f((float)p.X, (float)p.Y, (float)p.Z);
        public bool Equals(Point3f p) => this == p;
        public override bool Equals(object o) => o is Point3f p && this == p;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
    }

    [Serializable]
    public struct Point2f
    {
        public float X, Y;
        public Point2f(double x, double y) { X = (float)x; Y = (float)y; }
        public override string ToString() => FormattableString.Invariant($"{X},{Y}");
    }

    [Serializable]
    public struct Vector3d : IEquatable<Vector3d>
    {
        public double X, Y, Z;
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Vector3d Zero => new Vector3d(0, 0, 0);
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public static Vector3d Unset => new Vector3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);
        public double this[int i]
        {
            get { return i == 0 ? X : i == 1 ? Y : i == 2 ? Z : throw new IndexOutOfRangeException(); }
            set { if (i == 0) X = value; else if (i == 1) Y = value; else if (i == 2) Z = value; else throw new IndexOutOfRangeException(); }
        }
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public double SquareLength => X * X + Y * Y + Z * Z;
        public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);
        /// <summary>Scales to unit length; false (and unchanged) for a zero vector.</summary>
        public bool Unitize()
        {
            double l = Length;
            if (!(l > 0) || double.IsInfinity(l)) return false;
            X /= l; Y /= l; Z /= l; return true;
        }
        /// <summary>Sets this vector to one perpendicular to v (openNURBS rule: zero the smallest component, swap the other two).</summary>
        public bool PerpendicularTo(Vector3d v)
        {
            double ax = Math.Abs(v.X), ay = Math.Abs(v.Y), az = Math.Abs(v.Z);
            int i, j, k; double a, b;
            if (ay > ax)
            {
                if (az > ay) { i = 2; j = 1; k = 0; a = v.Z; b = -v.Y; }
                else if (az >= ax) { i = 1; j = 2; k = 0; a = v.Y; b = -v.Z; }
                else { i = 1; j = 0; k = 2; a = v.Y; b = -v.X; }
            }
            else if (az > ax) { i = 2; j = 0; k = 1; a = v.Z; b = -v.X; }
            else if (az > ay) { i = 0; j = 2; k = 1; a = v.X; b = -v.Z; }
            else { i = 0; j = 1; k = 2; a = v.X; b = -v.Y; }
            var r = new Vector3d();
            r[i] = b; r[j] = a; r[k] = 0.0;
            this = r;
            return a != 0.0;
        }
        public static Vector3d CrossProduct(Vector3d a, Vector3d b) =>
            new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator *(Vector3d v, double t) => new Vector3d(v.X * t, v.Y * t, v.Z * t);
        public static Vector3d operator *(double t, Vector3d v) => new Vector3d(v.X * t, v.Y * t, v.Z * t);
        public static Vector3d operator /(Vector3d v, double t) => new Vector3d(v.X / t, v.Y / t, v.Z / t);
        public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static bool operator ==(Vector3d a, Vector3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);
        public static implicit operator Vector3d(Vector3f v) => new Vector3d(v.X, v.Y, v.Z);
        public static explicit operator Vector3d(Point3d p) => new Vector3d(p.X, p.Y, p.Z);
        public bool Equals(Vector3d v) => this == v;
        public override bool Equals(object o) => o is Vector3d v && this == v;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
    }

    [Serializable]
    public struct Vector3f
    {
        public float X, Y, Z;
        public Vector3f(float x, float y, float z) { X = x; Y = y; Z = z; }
        public static Vector3f operator -(Vector3f v) => new Vector3f(-v.X, -v.Y, -v.Z);
        public static explicit operator Vector3f(Vector3d v) => new Vector3f((float)v.X, (float)v.Y, (float)v.Z);
        public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
    }

    [Serializable]
    public struct Vector2d
    {
        public double X, Y;
        public Vector2d(double x, double y) { X = x; Y = y; }
        public override string ToString() => FormattableString.Invariant($"{X},{Y}");
    }
}
