using System;
using Rhino.Geometry;

namespace SawapanStatRhino
{
    /// <summary>Traces principal stress lines over the shell quads of a solved system.</summary>
    public class RstatLineTracer
    {
        public RStatSystem System;

        /// <summary>Layer of the traced stress field: -1 bottom, 0 mid, +1 top.</summary>
        public double Layer = 1.0;

        public RstatLineTracer(RStatSystem system)
        {
            System = system;
        }

        /// <summary>Selects the stress field at the given layer.</summary>
        public void SetToStressTensor(double layer)
        {
            Layer = layer;
        }

        /// <summary>Line along principal direction 0 or 1 through the seed, both ways, at most maxSteps steps; null if none.</summary>
        public Polyline TracePolyline(Point3d seed, int direction, int maxSteps)
        {
            throw new NotImplementedException();
        }
    }
}
