/*
 * Draws a cross-section component with an icon that follows its current section type. A static
 * constructor loads eight resource bitmaps once and renders each into a 16 by 16 copy. On every
 * paint, DrawMe picks the full-size bitmap by the owner's type and then hands off to the base
 * drawing.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI;
using Grasshopper.Kernel.Undo;
using Rhino;
using MillipedeShared;
using Millipede.Properties;

namespace Millipede
{
    public class MillC_CrossSectionAttributes : MillC_UICapsule
    {
        public static Bitmap[] Sicon = new Bitmap[8];
        public static Bitmap[] Sicon16 = new Bitmap[8];

        static MillC_CrossSectionAttributes()
        {
            Sicon[0] = Resources.sec_00_gen;
            Sicon[1] = Resources.sec_01_ch;
            Sicon[2] = Resources.sec_02_cs;
            Sicon[3] = Resources.sec_03_sh;
            Sicon[4] = Resources.sec_04_ss;
            Sicon[5] = Resources.sec_05_rh;
            Sicon[6] = Resources.sec_06_rs;
            Sicon[7] = Resources.sec_07_ib;
            for (int i = 0; i < Sicon.Length; ++i)
            {
                // Each copy is a new 32-bit ARGB bitmap, so the downscaled icon keeps an alpha
                // channel, and bicubic interpolation smooths the reduction.
                Sicon16[i] = new Bitmap(16, 16, PixelFormat.Format32bppArgb);
                using (Graphics gr = Graphics.FromImage(Sicon16[i]))
                {
                    gr.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    gr.SmoothingMode = SmoothingMode.HighQuality;
                    gr.DrawImage(Sicon[i], 0, 0, 16, 16);
                }
            }
        }

        public MillC_CrossSectionAttributes(MillC_StockCrossSection _owner)
            : base(_owner)
        {
            this.FillBack = false;
        }

        protected override void DrawMe(GH_Canvas canvas, Graphics graphics)
        {
            // The section type is cast straight to an array index, so it must lie in 0 to 7. The
            // image is set before base drawing so that this paint already shows it.
            MillC_StockCrossSection tos = this.Owner as MillC_StockCrossSection;
            //set the icon
            ComponentImage = Sicon[(int)tos.CrossSectionType];

            base.DrawMe(canvas,graphics);
        }
    }
}
