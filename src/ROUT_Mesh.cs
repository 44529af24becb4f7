/*
 * Output component built on ReparamTypeOutputComponent that emits the mesh of a reparameterization
 * result. The base class supplies the inputs and calls PostSolveInstance with an RReparam, and
 * this override writes repsystem.GetMesh() to its single output.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using System.Windows.Forms;

using SawapanStatRhino;
using SawapanStatica;
using Grasshopper.Kernel.Types;

namespace Millipede
{
    public class ROUT_Mesh : ReparamTypeOutputComponent
    {
        public ROUT_Mesh()
            : base(
            "Mesh",
            "Mesh",
            "Extracts the mesh with the new UV parameters as texture coordinates. Can be used for texture mapping")
        {
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary;

            }
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // No inputs are added beyond those of the base class.
            base.RegisterInputParams(pManager);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("mesh", "mesh", "mesh", GH_ParamAccess.item);
        }
        protected override void PostSolveInstance(RReparam repsystem, IGH_DataAccess DA)
        {
            // Whatever GetMesh returns is set directly on output 0, with no checks.
            DA.SetData(0, repsystem.GetMesh());
        }
        #region I/O settings
        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.RepMesh;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{e1072a28-53fc-4acf-93c0-60b423155d22}");
            }
        }
        #endregion
    }
}
