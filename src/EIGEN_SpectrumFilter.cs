/*
 * Takes an eigen system object and two integers, M0 and M1, and outputs the mesh that the object's
 * GetSimplifiedMesh method returns for that pair. If the input is missing or is not an REigenMesh,
 * the solve ends with no output set.
 */
using System;
using Rhino;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Special;
using SawapanStatRhino;
using MillipedeShared;
using System.Drawing;

namespace Millipede
{
    public class EIGEN_SpectrumFilter : GH_Component
    {
        public EIGEN_SpectrumFilter()
          : base("Spectral Filter", "Spectral Filter", "Spectral Filter", "Millipede", "Eigen")
        {
        }

        /// <summary>
        /// Places the component in the sixth (senary) exposure group of the Eigen subcategory
        /// toolbar.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.senary;
            }
        }

        public override void CreateAttributes()
        {
            Attributes = new MillC_UICapsule(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("EigenSystem", "Ei", "EigenSystem", GH_ParamAccess.item);
            pManager.AddIntegerParameter("M0", "M0", "M0", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("M1", "M1", "M1", GH_ParamAccess.item, 5);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ObjectWrapper goo = new GH_ObjectWrapper();
            if (!DA.GetData(0, ref goo)) return;
            // The type test guards the cast below, so any other wrapped object leaves the output
            // empty instead of throwing.
            if (!(goo.Value is REigenMesh)) return;
            REigenMesh eigen = goo.Value as REigenMesh;

            // These local defaults match the registered defaults of 0 and 5, so the call below
            // gets the same pair whether or not the inputs are wired.
            int m0 = 0;
            DA.GetData(1, ref m0);

            int m1 = 5;
            DA.GetData(2, ref m1);

            DA.SetData(0, eigen.GetSimplifiedMesh(m0, m1));
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{B5FF8E1E-BB9B-4F41-A42B-6465DB15B7C4}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.eigen_08;
            }
        }
    }
}
