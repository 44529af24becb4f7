using System;
using System.Collections.Generic;
using System.Drawing;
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

        /// <summary>Sets CompleteRange to the values' min..max (0..0 for none) and Range to it unless a valid range was requested.</summary>
        public void Fit(IEnumerable<double> values)
        {
            double lo = double.MaxValue, hi = double.MinValue;
            foreach (double v in values)
            {
                lo = Math.Min(lo, v);
                hi = Math.Max(hi, v);
            }
            CompleteRange = lo > hi ? new Interval(0, 0) : new Interval(lo, hi);
            if (!Range.IsValid) Range = CompleteRange;
        }

        /// <summary>Spectrum colour of v in Range: blue at T0 through cyan, green and yellow to red at T1, clamped outside.</summary>
        public Color GetColor(double v)
        {
            double t = Range.Length == 0 ? 0.5 : Math.Max(0, Math.Min(1, (v - Range.T0) / Range.Length));
            int i = Math.Min(3, (int)(4 * t)), c = (int)(255 * (4 * t - i));
            if (i == 0) return Color.FromArgb(0, c, 255);
            if (i == 1) return Color.FromArgb(0, 255, 255 - c);
            if (i == 2) return Color.FromArgb(c, 255, 0);
            return Color.FromArgb(255, 255 - c, 0);
        }
    }
}
