using System.Collections.Generic;
using System.Drawing;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

namespace MillipedeShared
{
    /// <summary>
    /// Handler of a canvas button click; the sender is the MillC_Button.
    /// </summary>
    public delegate void MillC_Handler(object sender);

    /// <summary>
    /// Component attributes drawn as a capsule: an optional filled background, the parameter names
    /// at the sides, the component image and text in the middle and a message under the capsule.
    /// </summary>
    public class MillC_UICapsule : GH_ComponentAttributes
    {
        internal static readonly Font SmallFont = new Font(FontFamily.GenericSansSerif, 6f);
        public Bitmap ComponentImage;
        public string ComponentText = "";
        public string TheMessage = "";
        public Color BGColor = Color.FromArgb(200, 200, 200);
        public bool FillBack = true;
        /// <summary>
        /// The next free slot of DrawIcon, reset on every render.
        /// </summary>
        int iconSlot;

        public MillC_UICapsule(GH_Component owner)
            : base(owner)
        {
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel != GH_CanvasChannel.Objects) return;
            RectangleF r = Bounds;
            if (FillBack)
            {
                using (var brush = new SolidBrush(BGColor)) graphics.FillRectangle(brush, r);
            }
            graphics.DrawRectangle(Pens.Black, r.X, r.Y, r.Width, r.Height);
            Brush text = TextBrush();
            IList<IGH_Param> inputs = Owner.Params.Input, outputs = Owner.Params.Output;
            for (int i = 0; i < inputs.Count; i++)
                graphics.DrawString(inputs[i].NickName, SmallFont, text, r.X + 2, r.Y + 2 + 10 * i);
            var right = new StringFormat { Alignment = StringAlignment.Far };
            for (int i = 0; i < outputs.Count; i++)
                graphics.DrawString(outputs[i].NickName, SmallFont, text, r.Right - 2, r.Y + 2 + 10 * i, right);
            iconSlot = 0;
            DrawMe(canvas, graphics);
            // The text is drawn here, not in DrawMe, so that overrides that set it show it too.
            if (!string.IsNullOrEmpty(ComponentText))
                graphics.DrawString(ComponentText, SmallFont, text, r.X + r.Width / 2, r.Y + 30, new StringFormat { Alignment = StringAlignment.Center });
            if (!string.IsNullOrEmpty(TheMessage))
                graphics.DrawString(TheMessage, SmallFont, Brushes.Black, r.X, r.Bottom + 2);
        }

        Brush TextBrush()
        {
            return FillBack ? TextOn(BGColor) : Brushes.Black;
        }

        /// <summary>White text on a dark colour, black on a light one.</summary>
        internal static Brush TextOn(Color background)
        {
            return background.GetBrightness() < 0.5f ? Brushes.White : Brushes.Black;
        }

        /// <summary>
        /// Draws the middle of the capsule: the component image (Render draws the text under it).
        /// </summary>
        protected virtual void DrawMe(GH_Canvas canvas, Graphics graphics)
        {
            float cx = Bounds.X + Bounds.Width / 2;
            if (ComponentImage != null) graphics.DrawImage(ComponentImage, cx - 12, Bounds.Y + 4, 24, 24);
        }

        /// <summary>
        /// Draws a 24 x 24 icon in the next slot of the middle row; successive calls go side by side.
        /// </summary>
        protected void DrawIcon(Bitmap icon, Graphics graphics)
        {
            float x = Bounds.X + Bounds.Width / 2 - 24 + 24 * iconSlot++;
            graphics.DrawImage(icon, x, Bounds.Y + 4, 24, 24);
        }
    }

    /// <summary>
    /// A capsule with a column of buttons under it. Buttons register themselves on creation.
    /// </summary>
    public class MillC_FactoryAttr : MillC_UICapsule
    {
        public bool ShowIcon = true;
        internal readonly List<MillC_Button> Buttons = new List<MillC_Button>();

        public MillC_FactoryAttr(GH_Component owner)
            : base(owner)
        {
            // Buttons are made right after this, before the first layout, and read this width.
            Bounds = new RectangleF(0, 0, 120, 40);
        }

        protected override void Layout()
        {
            base.Layout();
            RectangleF r = Bounds;
            float top = r.Bottom + 2, bottom = r.Bottom;
            foreach (MillC_Button b in Buttons)
            {
                float w = b.FullWidth ? r.Width : b.Width;
                b.Bounds = new RectangleF(r.X + b.X, top + b.Y, w, b.Height);
                if (b.Bounds.Bottom > bottom) bottom = b.Bounds.Bottom;
            }
            Bounds = new RectangleF(r.X, r.Y, r.Width, bottom - r.Y);
        }

        protected override void DrawMe(GH_Canvas canvas, Graphics graphics)
        {
            if (ShowIcon) base.DrawMe(canvas, graphics);
            foreach (MillC_Button b in Buttons) b.Draw(graphics);
        }

        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            foreach (MillC_Button b in Buttons)
            {
                if (b.Bounds.Contains(e.CanvasLocation))
                {
                    b.OnMouseDown();
                    return GH_ObjectResponse.Handled;
                }
            }
            return base.RespondToMouseDown(sender, e);
        }
    }

    /// <summary>
    /// A labelled button on a MillC_FactoryAttr, placed at (x, y) below the capsule. A button as
    /// wide as its owner was when it was made follows the owner's width after layout.
    /// </summary>
    public class MillC_Button
    {
        public string Label;
        public Color c = Color.Black;
        public float X, Y, Width, Height;
        internal bool FullWidth;
        public RectangleF Bounds;
        public event MillC_Handler MouseDownEvent;

        public MillC_Button(string label, MillC_FactoryAttr owner, float x, float y, float width, float height)
        {
            Label = label;
            X = x; Y = y; Width = width; Height = height;
            FullWidth = width >= owner.Bounds.Width;
            owner.Buttons.Add(this);
        }

        internal void OnMouseDown()
        {
            if (MouseDownEvent != null) MouseDownEvent(this);
        }

        internal void Draw(Graphics graphics)
        {
            using (var brush = new SolidBrush(c)) graphics.FillRectangle(brush, Bounds);
            var centre = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            graphics.DrawString(Label, MillC_UICapsule.SmallFont, MillC_UICapsule.TextOn(c), Bounds, centre);
        }
    }
}
