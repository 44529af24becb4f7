/*
 * Draws the support component as a capsule showing two icons chosen from the owner's SupportType:
 * one for its translational flags and one for its rotational flags. Static tables of eight icons
 * each are filled once for the type and indexed by a three-bit mask.
 */
using Grasshopper;
using System.Drawing;
using Grasshopper.GUI.Canvas;
using MillipedeShared;
using Rhino.Display;

namespace Millipede 
{
  public class MillC_SupportAttributes : MillC_UICapsule 
  {
     public static Bitmap[] IconsT;
     public static Bitmap[] IconsR;
     public static DisplayBitmap[] DIconsT, DIconsR;
     static MillC_SupportAttributes()
     {
       // Index bits follow the resource names: 1 is X, 2 is Y and 4 is Z, and sums combine them,
       // so 3 is XY and 7 is XYZ. Index 0 is the icon with no flag in that group.
       IconsT = new Bitmap[8];
       IconsT[0] = Properties.Resources.sup_slide;
       IconsT[1] = Properties.Resources.sup_X;
       IconsT[2] = Properties.Resources.sup_Y;
       IconsT[3] = Properties.Resources.sup_XY;
       IconsT[4]= Properties.Resources.sup_Z;
       IconsT[5] = Properties.Resources.sup_XZ;
       IconsT[6] = Properties.Resources.sup_YZ;
       IconsT[7] = Properties.Resources.sup_XYZ;

       IconsR = new Bitmap[8];
       IconsR[0] = Properties.Resources.sup_pinroll;
       IconsR[1] = Properties.Resources.sup_rX;
       IconsR[2] = Properties.Resources.sup_rY;
       IconsR[3] = Properties.Resources.sup_rXY;
       IconsR[4] = Properties.Resources.sup_rZ;
       IconsR[5] = Properties.Resources.sup_rXZ;
       IconsR[6] = Properties.Resources.sup_rYZ;
       IconsR[7] = Properties.Resources.sup_rXYZ;

       // DisplayBitmap copies of the same icons, in the same index order, for drawing through
       // Rhino's display pipeline.
       DIconsT = new DisplayBitmap[8];
       DIconsR = new DisplayBitmap[8];
       for (int i = 0; i < 8; i++)
       {
         DIconsT[i] = new DisplayBitmap(IconsT[i]);
         DIconsR[i] = new DisplayBitmap(IconsR[i]);
       }
    }

    public MillC_SupportAttributes(MillC_StockSupportType _owner)
      : base(_owner)
    {
      ComponentImage = Properties.Resources.MatIcon_01;
      FillBack = false;
    }

    protected override void DrawMe(GH_Canvas canvas, Graphics graphics)
    {
      MillC_StockSupportType BaseTyped = Owner as MillC_StockSupportType;
      // Text and icons are recomputed on every draw from the current SupportType, so they follow
      // each new solve.
      ComponentText = BaseTyped.SupportType.ToString();

      // The low three bits select the translation icon and the bits above them select the rotation
      // icon. For a value of 43 (binary 101011), Transl is 3 and Rotat is 5.
      int Transl = (int)BaseTyped.SupportType & 7;
      int Rotat = (int)BaseTyped.SupportType >> 3;
      DrawIcon(IconsT[Transl], graphics);
      DrawIcon(IconsR[Rotat], graphics);
    }

  }
}
