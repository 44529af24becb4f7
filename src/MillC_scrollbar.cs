/*
 * Declares two slider types. MillC_slider is an empty subclass of GH_SliderBase. MillC_scrollbar
 * is a number slider filed under Millipede > Controls; it is hidden from the toolbar and reuses
 * the feamat icon.
 */
using System;

using Grasshopper.Kernel.Special;
using Grasshopper.GUI.Base;

namespace Millipede
{
    public class MillC_slider : GH_SliderBase
    {
        public MillC_slider()
        {
        }
    }
    public class MillC_scrollbar : GH_NumberSlider
    {
        public MillC_scrollbar()
        {
            this.Category = "Millipede";
            this.SubCategory = "Controls";
            this.Name = "ScrollBar";
            this.NickName = "ScrollBar";
        }

        public override Grasshopper.Kernel.GH_Exposure Exposure
        {
            get
            {
                return Grasshopper.Kernel.GH_Exposure.hidden;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{57d71d3e-844b-4ce4-bc30-6105ba8f3ca2}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Millipede.Properties.Resources.feamat;
            }
        }
    }
}
