/*
 * Grasshopper component that shows one eigenmode of an REigenMesh, both as a mesh and as a list of
 * values. It reads a mode selector, a displacement factor and a color mode, and clamps the color
 * mode into the four COLORMODES values before asking the eigen object for the mode mesh. It then
 * fetches the same mode's eigenvector, calls NormalizeAbsMax on it and outputs its U values.
 */
using System;

using Grasshopper.Kernel;
using SawapanStatica;
using SawapanStatRhino;
using MillipedeShared;

namespace Millipede
{
    public class EIGEN_VIZMesh : GH_Component
    {
       public EIGEN_VIZMesh() : base("Mesh Visualization", "Mesh Visualization", "Mesh Visualization", "Millipede", "Eigen") {}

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
            pManager.AddGenericParameter("EigenSystem", "Ei", "EigenSystem", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Selector", "S", "Select one of the eigenmodes", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Displacement", "D", "Displacement", GH_ParamAccess.item, 0f);
            pManager.AddIntegerParameter("ColorMode", "CMode", "Color Mode {NONE, REDBLUE, GREY, ABSGREY}", GH_ParamAccess.item, 1);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.item);
            pManager.AddNumberParameter("Values", "Values", "Values", GH_ParamAccess.list);
        }
        #endregion

        #region Solution
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region input handling
            Grasshopper.Kernel.Types.GH_ObjectWrapper goo = new Grasshopper.Kernel.Types.GH_ObjectWrapper();
            if (!DA.GetData(0, ref goo)) return;
            if (!(goo.Value is REigenMesh)) return;
            REigenMesh ei = goo.Value as REigenMesh;

            Int32 sel = 1;
            DA.GetData(1, ref sel);
            Double fact = 0.0f;
            DA.GetData(2, ref fact);

            Int32 colm = 0;
            DA.GetData(3, ref colm);
            // Out-of-range values are pulled to the nearest end instead of being rejected: -2
            // becomes 0 and 7 becomes 3.
            if(colm < 0) colm = 0;
            else if(colm >= 4) colm = 3;

            #endregion

            // The same selector drives both this mesh and the eigenvector below, so both outputs
            // describe one mode.
            DA.SetData(0, ei.GetEmodeMesh(sel, fact, (REigenMesh.COLORMODES)colm));

            #region Display eigenvector
            BigVector val = ei.EigenVector(sel);
            // This exit comes after the mesh is already set, so a missing eigenvector leaves only
            // the Values output empty.
            if (val == null) return;
            // NormalizeAbsMax is called on val itself and its result is not used, so the U array
            // output next carries whatever the call changed in val.
            val.NormalizeAbsMax();
            DA.SetDataList(1, val.U);
            #endregion

        }
        #endregion

        #region ComponentGuid
        public override Guid ComponentGuid
        {
            get { return new Guid("{23DE9576-418C-4CA0-A0FC-A01A8666FC73}"); }
        }
        #endregion

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.eigen_04;
            }
        }

    }
}
