/*
 * Copies coordinates one to one between RhinoCommon points or vectors and C_vector, with no
 * scaling or axis change, so a round trip returns the same values.
 */
using Rhino.Geometry;
using SawapanStatica;

namespace SawapanStatRhino
{
    /// <summary>Conversions between RhinoCommon points and vectors and the library's C_vector.</summary>
    public static class CVectorConversions
    {
        /// <summary>
        /// A point and a vector map to the same kind of C_vector, so only the caller knows which
        /// one it holds.
        /// </summary>
        public static C_vector ToCVector(this Point3d p)
        {
            return new C_vector(p.X, p.Y, p.Z);
        }

        public static C_vector ToCVector(this Vector3d v)
        {
            return new C_vector(v.X, v.Y, v.Z);
        }

        public static Point3d ToPoint3d(this C_vector v)
        {
            return new Point3d(v.x, v.y, v.z);
        }

        public static Vector3d ToVector3d(this C_vector v)
        {
            return new Vector3d(v.x, v.y, v.z);
        }
    }
}
