/*
 * Grasshopper component that wraps a Brep boundary and a density value into an
 * RStatDensityRegion3D for 3D topology work. The density is clamped to the range 0.001 to 1.0
 * before the region is built.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using System.Windows.Forms;

using SawapanStatRhino;
using SawapanStatica;
using Grasshopper.Kernel.Types;

namespace Millipede
{
    public class MillC_Topo3DRegionDensity : GH_Component
    {
        public MillC_Topo3DRegionDensity()
            : base(
            "3D density Region",
            "Density",
            "3D density Region",
            "Millipede", "Topostruct3D")
        {
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary;

            }
        }
        public override void CreateAttributes()
        {
            MillipedeShared.MillC_UICapsule attr = new MillipedeShared.MillC_UICapsule(this);
            attr.FillBack = false;
            this.Attributes = attr;
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Boundary", "Boundary", "Boundary [Polysurface]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Density", "D", "Density", GH_ParamAccess.item, 0.01);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Density Region", "DReg", "Density Region", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Object brep = null;
            if (!DA.GetData(0, ref brep)) { return; }
            // Only data arriving as GH_Brep is accepted; anything else ends the solve with no
            // output.
            if (!(brep is GH_Brep)) { return; }
            Brep bp = (brep as GH_Brep).Value;

            

            double d = 0;
            // The result is not checked; if reading fails, d stays 0 and the clamp raises it to
            // 0.001.
            DA.GetData(1, ref d);
            // Clamping examples: 0.0005 becomes 0.001, 1.5 becomes 1.0, and 0.2 stays 0.2.
            if (d < 0.001) d = 0.001;
            else if (d > 1.0) d = 1.0;




            // The clamped density is passed along with the boundary, and the region object itself
            // is the output.
            RStatDensityRegion3D reg = new RStatDensityRegion3D(bp, d);

            DA.SetData(0, reg);
        }
        #region I/O settings
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{4e67fa9b-5fbb-42ba-ae2d-972c389ce893}");
            }
        }
        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.T3dDensity;
            }
        }
        #endregion
    }
}
