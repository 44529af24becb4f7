/*
 * Grasshopper component that traces stress lines through a 3D model from a single seed point.
 * After unwrapping an RStatSystem3D and reading the seed, it derives a step length and a step
 * limit from the model's grid. It then calls GetStressLine once for each direction index 0, 1 and
 * 2, sending each result to its own curve output.
 */
using System;

using Grasshopper.Kernel;
using SawapanStatica;
using SawapanStatRhino;
using MillipedeShared;

namespace Millipede
{
    public class MillC_Topo3DResultsStressLines : GH_Component
    {
        public MillC_Topo3DResultsStressLines()
            : base("Stress Lines", "Stress Lines", "Stress Lines", "Millipede", "Topostruct3D") { }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.senary;
            }
        }

        #region Attributes
        public override void CreateAttributes()
        {
            Attributes = new MillC_UICapsule(this);
        }
        #endregion

        #region Input and output
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
            // Item access means each solve handles one seed; if a list of points is connected,
            // Grasshopper runs the component once per point.
            pManager.AddPointParameter("seeds", "seeds", "seeds", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves1", "Curves1", "Curves1", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curves2", "Curves2", "Curves2", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curves3", "Curves3", "Curves3", GH_ParamAccess.item);
        }
        #endregion

        #region Solution
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region Input checking
            Grasshopper.Kernel.Types.GH_ObjectWrapper goo = new Grasshopper.Kernel.Types.GH_ObjectWrapper();
            if (!DA.GetData(0, ref goo)) return;
            if (!(goo.Value is RStatSystem3D)) return;
            RStatSystem3D sys = goo.Value as RStatSystem3D;

            Rhino.Geometry.Point3d seeds = Rhino.Geometry.Point3d.Origin;
            // Without a seed, the component stops and outputs no curves.
            if (!DA.GetData(1, ref seeds)) return;
            #endregion

            // The step length is half an element: an ElementSize of 2.0 gives dx = 1.0.
            double dx = sys.ElementSize * 0.5;
            // The step cap scales only with the grid resolution along X: a ResolutionX of 40 gives
            // 120 steps.
            int maxsteps = sys.ResolutionX * 3;

            // All three calls use the same seed, step length and cap; only the direction index
            // changes.
            DA.SetData(0, sys.GetStressLine(seeds, 0, dx, maxsteps));
            DA.SetData(1, sys.GetStressLine(seeds, 1, dx, maxsteps));
            DA.SetData(2, sys.GetStressLine(seeds, 2, dx, maxsteps));

        }
        #endregion

        #region ComponentGuid
        public override Guid ComponentGuid
        {
            get { return new Guid("{1c44485f-c972-4665-aca4-ed7aff90fb81}"); }
        }
        #endregion

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.stresslines;
            }
        }

    }
}
