using Rhino.Geometry;

namespace SawapanStatRhino
{
    /// <summary>
    /// Colour legend exchanged with the coloured-mesh methods: Range is the requested range on the
    /// way in (Unset = automatic) and the range mapped onto the colours on the way out;
    /// CompleteRange is the full range of the coloured quantity.
    /// </summary>
    public class RLegendData
    {
        public Interval Range = Interval.Unset;
        public Interval CompleteRange = Interval.Unset;
    }
}
