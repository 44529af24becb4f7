// Stand-in for the host (RhinoCommon): Plane (Rhino.Geometry), with the members project code calls.
using System;

namespace Rhino.Geometry
{
    /// <summary>An origin and an orthonormal frame (X, Y, Z = X × Y).</summary>
    [Serializable]
    public struct Plane : IEquatable<Plane>
    {
        public Point3d Origin { get; set; }
        public Vector3d XAxis { get; set; }
        public Vector3d YAxis { get; set; }
        public Vector3d ZAxis { get; set; }

        /// <summary>Plane through origin with the given normal; the X axis is perpendicular to it as openNURBS picks it.</summary>
        public Plane(Point3d origin, Vector3d normal)
        {
            var z = normal; z.Unitize();
            var x = new Vector3d(); x.PerpendicularTo(z); x.Unitize();
            var y = Vector3d.CrossProduct(z, x); y.Unitize();
            Origin = origin; XAxis = x; YAxis = y; ZAxis = z;
        }
        /// <summary>Plane with the X axis along xDirection and the Y axis made perpendicular to it in the xDirection/yDirection plane.</summary>
        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            var x = xDirection; x.Unitize();
            var y = yDirection - (yDirection * x) * x; y.Unitize();
            var z = Vector3d.CrossProduct(x, y); z.Unitize();
            Origin = origin; XAxis = x; YAxis = y; ZAxis = z;
        }

        public static Plane WorldXY => new Plane { Origin = Point3d.Origin, XAxis = Vector3d.XAxis, YAxis = Vector3d.YAxis, ZAxis = Vector3d.ZAxis };
        public static Plane Unset => new Plane { Origin = Point3d.Unset, XAxis = Vector3d.Unset, YAxis = Vector3d.Unset, ZAxis = Vector3d.Unset };

        public double OriginX => Origin.X;
        public double OriginY => Origin.Y;
        public double OriginZ => Origin.Z;
        public bool IsValid => Origin.IsValid && XAxis.IsValid && YAxis.IsValid && ZAxis.IsValid
            && Math.Abs(XAxis.Length - 1) < 1e-6 && Math.Abs(YAxis.Length - 1) < 1e-6 && Math.Abs(XAxis * YAxis) < 1e-6;

        public Point3d PointAt(double u, double v, double w) => Origin + u * XAxis + v * YAxis + w * ZAxis;
        public bool ClosestParameter(Point3d testPoint, out double s, out double t)
        {
            var d = testPoint - Origin; s = d * XAxis; t = d * YAxis; return true;
        }
        /// <summary>Signed distance along the Z axis.</summary>
        public double DistanceTo(Point3d testPoint) => (testPoint - Origin) * ZAxis;
        public static bool operator ==(Plane a, Plane b) => a.Origin == b.Origin && a.XAxis == b.XAxis && a.YAxis == b.YAxis && a.ZAxis == b.ZAxis;
        public static bool operator !=(Plane a, Plane b) => !(a == b);
        public bool Equals(Plane o) => this == o;
        public override bool Equals(object o) => o is Plane p && this == p;
        public override int GetHashCode() => Origin.GetHashCode() ^ (ZAxis.GetHashCode() * 397);
        public override string ToString() => $"Origin={Origin} XAxis={XAxis} YAxis={YAxis} ZAxis={ZAxis}";
    }
}
