/*
 * Grasshopper component that meshes a set of Breps, curves and points into finite-element surface
 * meshes and curve polylines through RFEMesher. The inputs are gathered and the geometry tolerance
 * is reduced to a tighter end tolerance. The mesher is then loaded with Create and run with
 * Discretize. The shared CReport store is cleared before the run and its FCalls entries are echoed
 * as remarks afterwards, so the remarks describe only this solve. Meshes and polylines are read
 * from the mesher even if an exception was reported.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Rhino;
using Rhino.Geometry;
using Rhino.Collections;
using GH = Grasshopper;

using Grasshopper.Kernel;
using SawapanStatRhino;
using SawapanStatica;
using MillipedeShared;


namespace Millipede
{
    public class MillC_GeomDiscretization : GH_Component
    {
        public MillC_GeomDiscretization()
            : base("Discretization", "Discretization",
                "Discretization",
                "Millipede", "Geometry")
        {
        }
        public override void CreateAttributes()
        {
            MillC_UICapsule at = new MillC_UICapsule(this);
            Attributes = at;
        }
        protected override void RegisterInputParams(GH.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Breps", "Breps", "Breps", GH.Kernel.GH_ParamAccess.list);
            pManager.AddCurveParameter("Curves", "Curves", "Curves", GH.Kernel.GH_ParamAccess.list);
            pManager.AddPointParameter("Points", "Points", "Points", GH.Kernel.GH_ParamAccess.list);
            // These indices point at the three geometry inputs just added, so these lines must
            // stay after those three Add calls.
            Params.Input[0].Optional = true;
            Params.Input[1].Optional = true;
            Params.Input[2].Optional = true;
            pManager.AddNumberParameter("Tolerance", "Tolerance", "Tolerance", GH.Kernel.GH_ParamAccess.item,0.001);
            // MeshSize has no default value, so the solve does not run until it is supplied.
            pManager.AddNumberParameter("MeshSize", "MeshSize", "MeshSize", GH.Kernel.GH_ParamAccess.item);
            pManager.AddIntegerParameter("Iterations", "Iterations", "Iterations", GH_ParamAccess.item,500);
            pManager.AddNumberParameter("Beta", "Beta", "Beta", GH_ParamAccess.item,Math.Sqrt(2.0));
        }

        protected override void RegisterOutputParams(GH.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Meshes", "Meshes", "Meshes", GH.Kernel.GH_ParamAccess.list);
            pManager.AddCurveParameter("Curves", "Curves", "Curves", GH.Kernel.GH_ParamAccess.list);
        }

        protected override void SolveInstance(GH.Kernel.IGH_DataAccess DA)
        {
            List<Brep> breps = new List<Brep>();
            List<Curve> curves = new List<Curve>();
            List<Point3d> points = new List<Point3d>();
            double tolerance = 0.001;
            double endtolerance = 0.001;
            double meshsize = 0.1;
            int iter = 500;
            double beta = Math.Sqrt(2.0);

            DA.GetDataList<Brep>(0, breps);
            DA.GetDataList<Curve>(1, curves);
            DA.GetDataList<Point3d>(2, points);
            // Points alone are not enough: at least one Brep or curve is required before anything
            // is meshed.
            if (breps.Count == 0 && curves.Count == 0) return;
            if (!DA.GetData<double>(3, ref tolerance)) return;
            // The end tolerance is always a tenth of the tolerance; for example, 0.001 gives
            // 0.0001.
            endtolerance = tolerance * 0.1;
            if (!DA.GetData<double>(4, ref meshsize)) return;
            if (!DA.GetData<int>(5, ref iter)) return;
            if (!DA.GetData<double>(6, ref beta)) return;

            // CReport is cleared before meshing so the remarks below list only counts gathered
            // during this solve.
            CReport.Clear();
            RFEMesher rfem = new RFEMesher();
            try
            {
                rfem.Create(breps, curves, points, tolerance, endtolerance, meshsize);
                // Create loads the geometry into the mesher first; Discretize then works on it
                // with the same tolerances and size, plus the iteration limit and beta.
                rfem.Discretize(tolerance, endtolerance, meshsize, iter, beta);
            }
            catch (Exception ex)
            {
                // A failure is reported as an error but not rethrown, so the remarks and outputs
                // below are still produced from whatever state the mesher reached.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
            }

            foreach (string k in CReport.FCalls.Keys)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, k+": \t"+CReport.FCalls[k]);
            }
            {
                List<Mesh> meshes = new List<Mesh>();
                List<Polyline> plys = new List<Polyline>();

                foreach (RFEMesher.RFESurface s in rfem.Surfaces) meshes.Add(s.TheMesh);
                foreach (RFEMesher.RFECurve c in rfem.Curves)
                {
                    plys.Add(c.GetPolyline());
                }
                DA.SetDataList(0, meshes);
                DA.SetDataList(1, plys);
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("ddf3346e-0ffb-424f-846e-fb46280580e8"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.discrete_03; }
        }
    }

}
