/*
 * Grasshopper component that traces principal stress lines through an RStatSystem model from a
 * list of seed points. It builds one RstatLineTracer, switches it to the stress tensor at the
 * requested plane, and traces two polylines per seed, one for each principal direction. Traces
 * that come back null are dropped, and each direction's lines go to a separate curve list.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using SawapanStatRhino;
using MillipedeShared;

namespace Millipede
{
    public class MillC_FEResultStressLines : GH_Component
    {
             /// <summary>
             /// Initializes a new instance of the MillC_FEResultStressLines class.
             /// </summary>
        public MillC_FEResultStressLines()
            : base("Stress Lines", "StressLines", "Stress Line Visualization", "Millipede", "FESystem") { }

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
            pManager.AddPointParameter("Points", "P", "Seed Points", GH_ParamAccess.list);
            // As the description states, -1 selects the bottom, 0 the middle and +1 the top; the
            // value is passed unchanged to SetToStressTensor.
            pManager.AddNumberParameter("Plane", "SP", "Stress Plane [-1 bottom, 0 mid, +1 top]", GH_ParamAccess.item, 1.0);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Stress 1", "S1", "Principal stresslines 1", GH_ParamAccess.list);
            pManager.AddCurveParameter("Stress 2", "S2", "Principal stresslines 2", GH_ParamAccess.list);
        }
        #endregion

        #region Solution
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region input handling
            Grasshopper.Kernel.Types.GH_ObjectWrapper goo = new Grasshopper.Kernel.Types.GH_ObjectWrapper();
            if (!DA.GetData(0, ref goo)) return;
            if (!(goo.Value is RStatSystem)) return;
            RStatSystem sys = goo.Value as RStatSystem;

            List<Point3d> seedpoints = new List<Point3d>();
            if (!DA.GetDataList(1, seedpoints)) return;

            double sp = 1.0;
            // A missing plane value ends the solve with no output, just as an empty seed list
            // does.
            if (!DA.GetData(2, ref sp)) return;
            #endregion
            // The tracer must be set to the stress tensor before any TracePolyline call, and this
            // single tracer is reused for every seed.
            RstatLineTracer slt = new RstatLineTracer(sys);
            slt.SetToStressTensor(sp);

            List<Polyline> sl0 = new List<Polyline>();
            List<Polyline> sl1 = new List<Polyline>();

            foreach (Point3d sp0 in seedpoints)
            {
                Polyline o0, o1;
                // Direction index 0 and 1 select the two families, and the same limit of 200 is
                // passed for both.
                o0 = slt.TracePolyline(sp0, 0, 200);
                o1 = slt.TracePolyline(sp0, 1, 200);
                // Null traces are skipped in each list independently, so the outputs can differ in
                // length and lose index alignment with the seeds: with 5 seeds where one
                // direction-0 trace fails, S1 holds 4 curves and S2 holds 5.
                if (o0 != null) sl0.Add(o0);
                if (o1 != null) sl1.Add(o1);
            }


            DA.SetDataList(0, sl0);
            DA.SetDataList(1, sl1);
        }
        #endregion

        #region ComponentGuid
        public override Guid ComponentGuid
        {
            get { return new Guid("{5f0d0f6b-9a41-468a-a07d-f44bd6f0bedd}"); }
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
