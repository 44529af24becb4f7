/*
 * Checks the stock helpers and the custom canvas attributes by driving them as the host would:
 * solving, raising menu and mouse events, and drawing into a Bitmap. The menu test builds a
 * ContextMenuStrip and calls non-public event methods through reflection in place of a real click,
 * then round-trips the chosen material through a GH_Chunk.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Millipede;
using SawapanStatica;
using Xunit;

namespace Millipede.Tests
{
    public class StockAndCanvasTests
    {
        [Fact]
        public void SupportTypeOrsTheSixFlags()
        {
            var doc = new GH_Document();
            var c = Run.Solved(doc, new MillC_StockSupportType());
            // With all six inputs at their defaults the flags sum to 1 + 2 + 4 + 8 + 16 + 32 = 63.
            Assert.Equal(new object[] { 63 }, Run.Values(c.Params.Output[0]));

            // RY off takes 16 away; two X values give two solves.
            c.Params.Input[4].SetPersistentData(false);
            c.Params.Input[0].SetPersistentData(false, true);
            c.ExpireSolution(true);
            // 63 − 16 = 47 with X true and 47 − 1 = 46 with X false, in the order the X values
            // were given.
            Assert.Equal(new object[] { 46, 47 }, Run.Values(c.Params.Output[0]));
        }

        [Fact]
        public void MaterialMenuChangesTheTypeAndIsSaved()
        {
            var doc = new GH_Document();
            var c = Run.Solved(doc, new MillC_StockMaterial());
            var menu = new ContextMenuStrip();
            c.AppendMenuItems(menu);
            ToolStripItem item = menu.Items.Cast<ToolStripItem>().First(i => Equals(i.Tag, MATERIALTYPES.Concrete));
            // The non-public OnMouseDown gets a left click, as the item would receive it.
            typeof(ToolStripItem).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(item, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });

            Assert.Equal(MATERIALTYPES.Concrete, c.MaterialType);
            // The output material must carry the new type too.
            Assert.Equal(MATERIALTYPES.Concrete, ((StatMaterial)Run.Values(c.Params.Output[0])[0]).MaterialType);

            var chunk = new GH_Chunk("Material");
            c.Write(chunk);
            var read = Run.Solved(doc, new MillC_StockMaterial());
            // A fresh component that reads the chunk must get Concrete back.
            read.Read(chunk);
            Assert.Equal(MATERIALTYPES.Concrete, read.MaterialType);
        }

        [Fact]
        public void CapsuleFillsItsBackgroundOnlyWhenAsked()
        {
            var doc = new GH_Document();
            var filled = Run.Solved(doc, new MillC_FEASystem());
            var open = Run.Solved(doc, new MillC_Topo3DRegionLoad());
            foreach (GH_Component c in new GH_Component[] { filled, open })
            {
                using (var bmp = new Bitmap(300, 300))
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    c.Attributes.RenderToCanvas(new GH_Canvas { Graphics = g }, GH_CanvasChannel.Objects);
                    RectangleF r = c.Attributes.Bounds;
                    // The pixel 3 above the bottom, in the middle, must be black only for the
                    // filled capsule.
                    Color middle = bmp.GetPixel((int)(r.X + r.Width / 2), (int)r.Bottom - 3);
                    Assert.Equal(c == filled ? Color.Black.ToArgb() : Color.White.ToArgb(), middle.ToArgb());
                    // The pixel near the top-left corner must be black for both capsules.
                    Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel((int)r.X, (int)r.Y + 5).ToArgb());
                }
            }
        }

        [Fact]
        public void ButtonClickResolvesItsComponent()
        {
            var doc = new GH_Document();
            var c = Run.Solved(doc, new MillC_FESolver());
            Assert.NotEmpty(c.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            // Cleared, so only warnings from the clicks below are seen.
            c.ClearRuntimeMessages();

            // The buttons hang under the capsule; Reset is the last, at the bottom.
            RectangleF r = c.Attributes.Bounds;
            var canvas = new GH_Canvas();
            var miss = c.Attributes.RespondToMouseDown(canvas, new GH_CanvasMouseEvent(new PointF(r.X + r.Width / 2, r.Y + 5), MouseButtons.Left));
            // A click near the top is ignored and raises no warning.
            Assert.Equal(GH_ObjectResponse.Ignore, miss);
            Assert.Empty(c.RuntimeMessages(GH_RuntimeMessageLevel.Warning));

            var hit = c.Attributes.RespondToMouseDown(canvas, new GH_CanvasMouseEvent(new PointF(r.X + r.Width / 2, r.Bottom - 6), MouseButtons.Left));
            Assert.Equal(GH_ObjectResponse.Handled, hit);
            // The handled click solves again, so the missing-input warning comes back.
            Assert.Contains("Input parameter FE failed to collect data", c.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        }
    }
}
