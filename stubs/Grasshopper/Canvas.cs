// Stand-in for the host (Grasshopper): canvas attributes (bounds, layout, rendering onto a Graphics, mouse clicks).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.GUI.Canvas
{
    public enum GH_CanvasChannel { First, Groups, Wires, Objects, Overlay, Last }
    public enum GH_ObjectResponse { Ignore, Capture, Release, Handled }

    /// <summary>The drawing surface; the host paints it through Graphics (here any Graphics, e.g. over a Bitmap).</summary>
    public class GH_Canvas
    {
        public Graphics Graphics { get; set; }
    }
}

namespace Grasshopper.GUI
{
    public class GH_CanvasMouseEvent
    {
        /// <summary>
        /// This stub drops the button argument and keeps only the canvas location, unlike
        /// Grasshopper's mouse event, which also reports the pressed button through its Button
        /// property.
        /// </summary>
        public GH_CanvasMouseEvent(PointF canvasLocation, MouseButtons button) { CanvasLocation = canvasLocation; }
        public PointF CanvasLocation { get; }
    }
}

namespace Grasshopper.Kernel
{
    public interface IGH_Attributes
    {
        RectangleF Bounds { get; set; }
        void ExpireLayout();
        void PerformLayout();
        void RenderToCanvas(GH_Canvas canvas, GH_CanvasChannel channel);
        GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e);
    }

    public abstract class GH_Attributes<T> : IGH_Attributes where T : IGH_DocumentObject
    {
        static readonly Font NameFont = new Font(FontFamily.GenericSansSerif, 7f);
        bool m_layoutExpired = true;

        protected GH_Attributes(T owner) { Owner = owner; }

        public T Owner { get; }
        public virtual RectangleF Bounds { get; set; }

        public virtual void ExpireLayout() { m_layoutExpired = true; }

        public void PerformLayout()
        {
            Layout();
            m_layoutExpired = false;
        }

        /// <summary>A box at the origin, wide enough for the nickname (6 pixels a character), 20 high.</summary>
        protected virtual void Layout()
        {
            Bounds = new RectangleF(PointF.Empty, new SizeF(20 + 6 * (Owner.NickName ?? "").Length, 20));
        }

        public virtual void RenderToCanvas(GH_Canvas canvas, GH_CanvasChannel channel)
        {
            if (m_layoutExpired) PerformLayout();
            Render(canvas, canvas.Graphics, channel);
        }

        /// <summary>Draws a grey box with the nickname in the Objects channel.</summary>
        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel != GH_CanvasChannel.Objects) return;
            RectangleF r = Bounds;
            graphics.FillRectangle(Brushes.LightGray, r);
            graphics.DrawRectangle(Pens.Black, r.X, r.Y, r.Width, r.Height);
            var centre = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            graphics.DrawString(Owner.NickName ?? "", NameFont, Brushes.Black, r, centre);
        }

        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
    }
}

namespace Grasshopper.Kernel.Attributes
{
    public class GH_ComponentAttributes : GH_Attributes<IGH_Component>
    {
        public GH_ComponentAttributes(IGH_Component owner) : base(owner) { }

        /// <summary>Inputs at the left, outputs at the right (20 high each), a 24 wide icon strip between.</summary>
        protected override void Layout()
        {
            int Column(List<IGH_Param> ps) => 10 + 6 * ps.Select(p => (p.NickName ?? "").Length).DefaultIfEmpty(0).Max();
            int rows = Math.Max(2, Math.Max(Owner.Params.Input.Count, Owner.Params.Output.Count));
            Bounds = new RectangleF(PointF.Empty, new SizeF(Column(Owner.Params.Input) + 24 + Column(Owner.Params.Output), 20 * rows));
        }
    }

    public class GH_FloatingParamAttributes : GH_Attributes<IGH_Param>
    {
        public GH_FloatingParamAttributes(IGH_Param owner) : base(owner) { }
    }
}
