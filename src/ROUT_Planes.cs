/*
 * Output component for a reparameterized surface that extracts a plane and a scale value at quad
 * vertices. Inputs are registered by ReparamTypeOutputComponent, and the RReparam arrives in
 * PostSolveInstance. There, GetQuadVertexPlanes fills two lists that become the Planes and Scale
 * outputs.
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
    public class ROUT_Planes : ReparamTypeOutputComponent
    {
        public ROUT_Planes()
            : base("Planes", "Planes",
                "Extracts the planes from the reparameterized surface")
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
            // The input layout is inherited unchanged from the base class.
            base.RegisterInputParams(pManager);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Planes", "Planes", "Planes", GH_ParamAccess.list);
            pManager.AddNumberParameter("Scale", "Scale", "Scale", GH_ParamAccess.list);
        }
        protected override void PostSolveInstance(RReparam repsystem, IGH_DataAccess DA)
        {
            List<double> scales = new List<double>();
            List<Plane> planes = new List<Plane>();
            // Both lists are created here and filled by GetQuadVertexPlanes; its argument order is
            // scales then planes, while the outputs are written planes then scales.
            repsystem.GetQuadVertexPlanes(scales, planes);
            DA.SetDataList(0, planes);
            DA.SetDataList(1, scales);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.RepPlanes; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("845f91e2-d94f-4aea-940d-3ef2f3973dee"); }
        }
    }

}
