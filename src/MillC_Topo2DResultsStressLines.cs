/*
 * Grasshopper component that traces two stress lines through one seed point in a 2D topology
 * model, requesting them with index 0 and index 1. Before tracing, it sets the model's step length
 * and step limit from its element size and X resolution. It then outputs the two curves that
 * GetStressLine returns.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;

using SawapanStatRhino;
using SawapanStatica;

namespace Millipede
{
    public class MillC_Topo2DResultsStressLines : GH_Component
    {
        public MillC_Topo2DResultsStressLines()
          : base("Stress Lines", "Stress Lines",
              "Stress Lines",
              "Millipede", "Topostruct2D")
        {
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }
        public override void CreateAttributes()
        {
            MillipedeShared.MillC_UICapsule uiX = new MillipedeShared.MillC_UICapsule(this);
            Attributes = uiX;
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
            pManager.AddPointParameter("seeds", "seeds", "seeds", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves1", "Curves1", "Curves1", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curves2", "Curves2", "Curves2", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Grasshopper.Kernel.Types.GH_ObjectWrapper gh_typewrapper = new Grasshopper.Kernel.Types.GH_ObjectWrapper();
            if (!DA.GetData(0, ref gh_typewrapper)) return;

            // Only RStatSystem2D models are accepted. Any other wrapped value ends the solve with
            // no output.
            if (!(gh_typewrapper.Value is RStatSystem2D)) return;
            RStatSystem2D FESystem = gh_typewrapper.Value as RStatSystem2D;

            Point3d seed = Point3d.Origin;
            if (!DA.GetData(1, ref seed)) return;

            // The step is half an element and the limit is three times the X cell count. For
            // example, element size 10 with 40 X cells gives steps of 5 and at most 120 steps.
            // Both settings are written onto the incoming model object, so they stay on it after
            // this solve.
            FESystem.StressLineStep = FESystem.ElementSize * 0.5;
            FESystem.StressLineMaxSteps = FESystem.ResolutionX * 3;
            // The second argument, 0 or 1, is the only difference between the two curves
            // requested.
            DA.SetData(0, (FESystem.GetStressLine(seed, 0)));
            DA.SetData(1, (FESystem.GetStressLine(seed, 1)));
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{fc6e2da0-0e02-4fb8-9516-fb9c591ed2fb}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Millipede.Properties.Resources.stresslines;
            }
        }
    }

}
