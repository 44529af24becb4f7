using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace SawapanStatRhino
{
    /// <summary>
    /// Discretises breps and curves (with points passed along as nodes) into one mesh per surface
    /// and one polyline per curve.
    /// </summary>
    public class RFEMesher
    {
        public List<RFESurface> Surfaces { get; } = new List<RFESurface>();
        public List<RFECurve> Curves { get; } = new List<RFECurve>();

        /// <summary>Builds the geometric model.</summary>
        public void Create(List<Brep> breps, List<Curve> curves, List<Point3d> points,
            double tolerance, double endTolerance, double meshSize)
        {
            throw new NotImplementedException();
        }

        /// <summary>Generates the discretisation with target element size meshSize.</summary>
        public void Discretize(double tolerance, double endTolerance, double meshSize, int iterations, double beta)
        {
            throw new NotImplementedException();
        }

        public class RFESurface
        {
            /// <summary>The surface's mesh.</summary>
            public Mesh TheMesh;
        }

        public class RFECurve
        {
            /// <summary>The curve's discretisation as a polyline.</summary>
            public Polyline GetPolyline()
            {
                throw new NotImplementedException();
            }
        }
    }
}
