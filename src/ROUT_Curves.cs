/*
 * Output component for a reparameterized surface that extracts its iso-curves as polylines. Input
 * registration is delegated to ReparamTypeOutputComponent, and the RReparam object arrives in
 * PostSolveInstance. This class only turns that object into a list of polylines on its single
 * output.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GH = Grasshopper;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using MillipedeShared;
using SawapanStatRhino;

namespace Millipede
{
    public class ROUT_Curves : ReparamTypeOutputComponent
    {
        public ROUT_Curves()
            : base("Curves", "Curves",
                "Extracts the iso-curves from the reparameterized surface")
        { }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary;
            }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // The inputs come entirely from the base class, so this component takes the same
            // inputs as its base.
            base.RegisterInputParams(pManager);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Curves", "Curves", GH_ParamAccess.list);
        }

      

        protected override void PostSolveInstance(RReparam repsystem, IGH_DataAccess DA)
        {
            // GetPolylines returns the iso-curves as polylines, which the Curves output accepts
            // directly.
            List<Polyline> plys = repsystem.GetPolylines();
            DA.SetDataList(0, plys);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.RepCurves; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("f22a8dc0-adff-42de-8c1c-7387b4d173f9"); }
        }
    }

}
