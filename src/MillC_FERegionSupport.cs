/*
 * Grasshopper component that turns a boundary geometry and a support-type code into an
 * FERegionSupport object describing how supports change for nodes inside that region. The boundary
 * arrives as a generic object and is unwrapped from a Grasshopper box, curve or Brep wrapper; any
 * other input type ends the solve silently. The integer support code is cast straight to
 * BOUNDARYCONDITIONS, and an optional flag decides whether the region amends or replaces existing
 * supports.
 */
using System;

using Grasshopper.Kernel;
using SawapanStatica;
using SawapanStatRhino;
using Rhino;
using Rhino.Geometry;
using GH_IO;

using GH = Grasshopper;
using RH = Rhino;

using MillipedeShared;

namespace Millipede
{
    public class MillC_FERegionSupport : GH_Component
    {
        public MillC_FERegionSupport()
            : base("MSupport Type region", "Support Region",
                "Boundary within which support properties are changed",
                "Millipede", "FESystem")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }
        public override void CreateAttributes()
        {
            MillC_UICapsule at = new MillC_UICapsule(this);
            at.FillBack = false;
            Attributes = at;
        }
        protected override void RegisterInputParams(GH.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            // Generic access lets one input accept boxes, curves and Breps; SolveInstance checks
            // the wrapper type itself.
            pManager.AddGenericParameter("Boundary", "Boundary", "Boundary [Closed planar curve or BBox or Polysurface", 
                GH_ParamAccess.item);
            pManager.AddIntegerParameter("Support Type", "SUP", "Support Type to be applied to all nodes within boundary", 
                GH_ParamAccess.item,63);
            pManager.AddBooleanParameter("Ammend Existing Supports", "AM", 
                "if true region support type only ammends but does not replace existing supports", 
                GH_ParamAccess.item,true);
        }

        protected override void RegisterOutputParams(GH.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Support Type Region", "SReg", "Support Type Region", GH_ParamAccess.item);
        }

        protected override void SolveInstance(GH.Kernel.IGH_DataAccess DA)
        {
            object boundary = null;
            if (!DA.GetData<object>(0, ref boundary)) return;
           // Only these three Grasshopper wrapper types are accepted; anything else, such as a
           // mesh or a point, returns with no output and no runtime message.
           if(!(boundary is GH.Kernel.Types.GH_Box) && !(boundary is GH.Kernel.Types.GH_Curve) && !(boundary is GH.Kernel.Types.GH_Brep)) return;
           int supporttype = 0;
           if (!DA.GetData<int>(1, ref supporttype)) return;
           FERegionSupport region = new FERegionSupport();
           
           if (boundary is GH.Kernel.Types.GH_Box) region.Geom = (boundary as GH.Kernel.Types.GH_Box).Value;
           else if (boundary is GH.Kernel.Types.GH_Curve) region.Geom = (boundary as GH.Kernel.Types.GH_Curve).Value;
           else if (boundary is GH.Kernel.Types.GH_Brep) region.Geom = (boundary as GH.Kernel.Types.GH_Brep).Value;
           // The integer is cast without validation, so a value outside the enum's defined members
           // is still stored.
           region.SupportType = (BOUNDARYCONDITIONS)supporttype;
           GH.Kernel.Types.GH_Boolean ammend = new GH.Kernel.Types.GH_Boolean();
           // If the flag cannot be read, AmmendSupport keeps whatever value FERegionSupport starts
           // with.
           if (DA.GetData<GH.Kernel.Types.GH_Boolean>(2, ref ammend)) region.AmmendSupport = ammend.Value;
           DA.SetData(0, region);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("5de3f4ee-f8f4-4aef-8aa8-8c8a1784cdbe"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.FERegSupp; }
        }
    }

}
