/*
 * Grasshopper component that wraps a boundary curve and a density value into an
 * RStatDensityRegion2D for 2D topology work. The density is clamped to the range 0.001 to 1.0
 * before the region is built. Downstream code therefore never receives a zero, negative or
 * above-one density from this component.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

using SawapanStatRhino;
using GH = Grasshopper;
using RH = Rhino;

using MillipedeShared;


namespace Millipede
{
    public class MillC_Topo2DRegionDensity : GH_Component
    {
        public MillC_Topo2DRegionDensity()
            : base("2D density Region", "Density",
                "2D density Region",
                "Millipede", "Topostruct2D")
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
            pManager.AddCurveParameter("Boundary", "Boundary", "Boundary [Curve]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Density", "D", "Density", GH_ParamAccess.item, 0.01);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Density Region", "DReg", "Density Region", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve boundary = null;
            if (!DA.GetData<Curve>(0, ref boundary)) return;
            double dens = 0.0;
            // The read result is ignored; if the read fails, dens stays 0.0 and the clamp below
            // raises it to 0.001.
            DA.GetData<double>(1, ref dens);
            // Clamping keeps density within [0.001, 1.0]: an input of 0 becomes 0.001, 2.5 becomes
            // 1.0, and 0.4 passes through unchanged.
            if (dens < 0.001) dens = 0.001;
            else if (dens > 1.0) dens = 1.0;
            RStatDensityRegion2D reg = new RStatDensityRegion2D(boundary, dens);
            DA.SetData(0, reg);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("317b64f9-5f29-422f-8c6c-26b19756864e"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.T2dDensity; }
        }
    }

}
