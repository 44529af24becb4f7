using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace SawapanStatRhino
{
    public static class RStatUtils
    {
        /// <summary>
        /// Appends to contours one line per triangle of m whose vertex values (texture coordinate
        /// U) straddle iso, between the interpolated crossings on its edges.
        /// </summary>
        public static void GetMeshContour0(Mesh m, double iso, ref List<Line> contours)
        {
            throw new NotImplementedException();
        }
    }
}
