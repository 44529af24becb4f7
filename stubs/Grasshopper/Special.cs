// Stand-in for the host (Grasshopper): the number slider, a parameter whose data is the slider value.
using System;
using Grasshopper.GUI.Base;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.GUI.Base
{
    /// <summary>Slider state: the value stays within [0, 1]; a change is reported to the owner.</summary>
    public class GH_SliderBase
    {
        decimal m_value;
        internal Action Changed;

        public GH_SliderBase() { }

        public decimal Value
        {
            get => m_value;
            set
            {
                decimal v = Math.Max(0, Math.Min(1, value));
                if (v == m_value) return;
                m_value = v;
                Changed?.Invoke();
            }
        }
    }
}

namespace Grasshopper.Kernel.Special
{
    public class GH_NumberSlider : GH_Param<GH_Number>
    {
        public GH_NumberSlider()
            : base("Number Slider", "Slider", "Numeric slider for single values", "Params", "Input", GH_ParamAccess.item)
        {
            Slider.Changed = () => ExpireSolution(true);
        }

        public GH_SliderBase Slider { get; } = new GH_SliderBase();

        /// <summary>The data is the current slider value.</summary>
        internal override void CollectData()
        {
            ClearData();
            VolatileData.Append(new GH_Number((double)Slider.Value), new GH_Path(0));
        }
    }
}
