using System;
using System.Linq;

using Rhino.Geometry;
using Grasshopper.Kernel;

using SawapanStatRhino;
using SawapanStatica;
using MillipedeShared;


namespace Millipede
{
    /// <summary>
    /// Represents a Millipede Finite Element Point Supports, 
    /// which serves as a container for storing information about 
    /// the point location, and support type.
    /// </summary>
    public class MillC_FEPointSupports : GH_Component
    {
        /// <summary>
        /// Specifies the visibility of this component within the Grasshopper canvas, defining where it can be discovered or placed during the development of a visual programming solution.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        public MillC_FEPointSupports()
            : base("FE Point Supports", "FEPointSupports",
                "Point Support",
                "Millipede", "FESystem")
        {
        }

        public override void CreateAttributes()
        {
            Attributes = new MillC_UICapsule(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Location of Load", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Support Type", "S", "Support Type", GH_ParamAccess.item, 63);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("PointSupport", "PSupp", "Point Support", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d p = new Point3d();

            //data holders
            int suppType = 0;


            //get data from input params
            if (!DA.GetData(0, ref p)) return;
            // Both inputs are required. If either can't be read, no support is output.
            if (!DA.GetData(1, ref suppType)) return;

            // A new support object is built on every solve, so outputs from separate solves are
            // separate objects.
            FEPointSupport pt = new FEPointSupport();
            pt.P = p;
            // The cast keeps any integer as given, including values that BOUNDARYCONDITIONS
            // doesn't name.
            pt.SupportType = (BOUNDARYCONDITIONS)suppType;

            DA.SetData(0, pt);
        }

        #region Properties
        /// <summary>
        /// Gets the icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.FESupp; }
        }

        /// <summary>
        /// Gets the unique identifier for the component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                // This GUID identifies the component in saved definitions, so it must never
                // change.
                return new Guid("{265169ae-a84b-4868-a679-f71205a8e77a}");
            }
        }
        #endregion
    }
}
