// Stand-in for the host (RhinoCommon): Rhino.Display. The pipeline draws nothing on screen; it records each call in Drawn.
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    /// <summary>A bitmap prepared for drawing in viewports.</summary>
    public class DisplayBitmap
    {
        public DisplayBitmap(Bitmap bitmap) { }
    }

    /// <summary>One recorded draw call: the method name, its points, colour and thickness.</summary>
    public class DrawnItem
    {
        public string Method;
        public Point3d[] Points;
        public Color Color;
        public int Thickness;
        public override string ToString() => $"{Method} {string.Join(" ", Points ?? new Point3d[0])} {Color.Name} {Thickness}";
    }

    public class DisplayPipeline
    {
        /// <summary>Everything drawn, in call order.</summary>
        public readonly List<DrawnItem> Drawn = new List<DrawnItem>();
        void Record(string method, Point3d[] points, Color color, int thickness) =>
            Drawn.Add(new DrawnItem { Method = method, Points = points, Color = color, Thickness = thickness });

        public void DrawLine(Point3d from, Point3d to, Color color, int thickness) => Record("DrawLine", new[] { from, to }, color, thickness);
    }
}
