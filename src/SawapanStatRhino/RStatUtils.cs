using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace SawapanStatRhino
{
    public static class RStatUtils
    {
        /// <summary>
        /// The pieces of c between the ascending parameters, in order; a parameter where Split fails (an end of
        /// what is left, or a repeat) is skipped.
        /// </summary>
        public static List<Curve> SplitAt(Curve c, IEnumerable<double> parameters)
        {
            var pieces = new List<Curve>();
            foreach (double t in parameters)
            {
                Curve[] two = c.Split(t);
                if (two == null) continue;
                pieces.Add(two[0]);
                c = two[1];
            }
            pieces.Add(c);
            return pieces;
        }

        /// <summary>
        /// Appends to contours one line per triangle of m whose vertex values (texture coordinate
        /// U) straddle iso, between the interpolated crossings on its edges.
        /// </summary>
        public static void GetMeshContour0(Mesh m, double iso, ref List<Line> contours)
        {
            foreach (MeshFace f in m.Faces)
            {
                int[] v = { f.A, f.B, f.C };
                var cut = new List<Point3d>(2);
                for (int e = 0; e < 3; e++)
                {
                    int a = v[e], b = v[(e + 1) % 3];
                    double va = m.TextureCoordinates[a].X, vb = m.TextureCoordinates[b].X;
                    // A value equal to iso counts as above, so each edge is cut at most once and a triangle twice or never.
                    if ((va >= iso) == (vb >= iso)) continue;
                    double t = (iso - va) / (vb - va);
                    Point3d pa = m.Vertices[a], pb = m.Vertices[b];
                    cut.Add(pa + (pb - pa) * t);
                }
                if (cut.Count == 2 && cut[0].DistanceTo(cut[1]) > 0) contours.Add(new Line(cut[0], cut[1]));
            }
        }
    }
}
