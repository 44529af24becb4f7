/*
 * Wraps a boundary curve, a support type, an amend flag and a prescribed displacement into one
 * RStatSupportRegion2D for the Topostruct2D tools. Only the curve is required; the other three
 * inputs have defaults, and their GetData results are ignored, so a failed read keeps the local
 * starting value.
 */
using System;

using Grasshopper.Kernel.Types;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using System.Drawing;

using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Collections;

using Sawapansolversnet;
using SawapanStatica;
using MillipedeShared;
using SawapanStatRhino;
using Rhino;
using Rhino.Commands;

namespace Millipede
{
    public class MillC_Topo2DRegionSupport : GH_Component
    {
        public MillC_Topo2DRegionSupport()
            : base("2D Support Region", "Support",
                "2D Support Region",//description
                "Millipede", "Topostruct2D")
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
            MillC_UICapsule c = new MillC_UICapsule(this);
            c.FillBack = false;
            m_attributes = c;
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Boundary", "Boundary", "Boundary [Curve]", GH_ParamAccess.item);
            // The default 63 is passed on as a plain integer and cast to BOUNDARYCONDITIONS in
            // SolveInstance; a C# enum cast accepts any integer value.
            pManager.AddIntegerParameter("Support Type", "SUP", "Support Type to be applied to all nodes within boundary", GH_ParamAccess.item, 63);
            pManager.AddBooleanParameter("Amend Existing Supports", "AM", "if true region support type only amends but does not replace existing supports", GH_ParamAccess.item, true);
            pManager.AddVectorParameter("Displacement", "Displacement", "Displacement", GH_ParamAccess.item, Vector3d.Zero);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Support Region", "SReg", "Support Region", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve curve = null;
            if (!DA.GetData<Curve>(0, ref curve)) { return; }

            int sup = 0;
            // If this read fails, sup stays 0 rather than taking the 63 default.
            DA.GetData<int>(1, ref sup);

            bool amend = true;
            DA.GetData<bool>(2,ref amend);

            Vector3d disp = Vector3d.Zero;
            DA.GetData<Vector3d>(3,ref disp);
            // Only X and Y of the displacement reach the region, as a Vector2d; an input of (1, 2,
            // 5) becomes (1, 2).
            RStatSupportRegion2D reg = new RStatSupportRegion2D(curve,(BOUNDARYCONDITIONS) sup,amend,new Vector2d(disp.X, disp.Y));
            DA.SetData(0, reg);

        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{b0f43a86-311b-4b7a-b0ad-276a2b1da88b}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Millipede.Properties.Resources.T2dSupp;
            }
        }

    }





    

   
}
