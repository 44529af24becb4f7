/*
 * Output component built on ReparamTypeOutputComponent that emits a quad mesh from a
 * reparameterization result. The inputs come from the base class, which passes an RReparam to
 * PostSolveInstance, and the override writes repsystem.GetQuadMesh() to its single output.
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
    public class ROUT_Quads : ReparamTypeOutputComponent
    {
        public ROUT_Quads()
            : base(
            "Quads",
            "Quads",
            "Extracts a quad mesh fro the reparameterized surface. This mesh might have holes around singularities where the grid collapses")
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
            pManager.AddMeshParameter("Quadmesh", "Quadmesh", "Quadmesh", GH_ParamAccess.item);
        }
        protected override void PostSolveInstance(RReparam repsystem, IGH_DataAccess DA)
        {
            // The quad mesh is set as returned; the component does not check for holes or an empty
            // result.
            DA.SetData(0, repsystem.GetQuadMesh());
        }

        #region I/O settings
        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.RepQuads;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{25e2e7c3-4a13-4d84-a4bd-f0cf47db5c1a}");
            }
        }
        #endregion
    }

}
