using Rhino.Geometry;
using SawapanStatica;

namespace SawapanStatRhino
{
    /// <summary>Conversions from the library's C_vector2D to RhinoCommon, at z = 0.</summary>
    public static class CVector2DConversions
    {
        public static Point3d ToPoint3d(this C_vector2D v)
        {
            return new Point3d(v.x, v.y, 0);
        }

        public static Vector3d ToVector3d(this C_vector2D v)
        {
            return new Vector3d(v.x, v.y, 0);
        }
    }
}
