/*
 * Grasshopper component that packages one point and one load vector into an FEPointLoad object for
 * use in an FE system. Each solve produces a single load. Both inputs are required, and if either
 * is missing the solve returns before creating or outputting anything.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;

using SawapanStatica;
using SawapanStatRhino;

using GH = Grasshopper;
using MillipedeShared;
using System.Windows.Forms;

namespace Millipede
{
    public class MillC_FEPointLoads : GH_Component
    {
        public MillC_FEPointLoads()
            : base("FE Point Load", "FEPointLoad",
                "Point Load",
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
            Attributes = at;
        }

        protected override void RegisterInputParams(GH.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Location of Load", GH_ParamAccess.item);
            pManager.AddVectorParameter("Load", "L", "Load [N]", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("PointLoad", "PLoad", "Point Load", GH_ParamAccess.item);
        }

        protected override void SolveInstance(GH.Kernel.IGH_DataAccess DA)
        {
           
          Point3d pt = new Point3d();
         Vector3d load = new Vector3d();
          // Both reads must succeed; a missing point or load returns early and leaves the output
          // empty for this iteration.
          if (!DA.GetData<Point3d>(0, ref pt)) return;
          if (!DA.GetData<Vector3d>(1, ref load)) return;
           
           // The location and load vector are copied onto the object as given, with no check on
           // magnitude or direction; the load input is labelled in newtons.
           FEPointLoad ptl = new FEPointLoad();
           ptl.P = pt;
           ptl.Load = load;
           DA.SetData(0, ptl);

           
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("f18aa642-e1c8-4eb9-9806-cfe6b07971dd"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.FELoad; }
        }
    }

}
