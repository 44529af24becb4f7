/*
 * Grasshopper component that reads a mesh and a requested mode count, builds a REigenMesh from
 * them and publishes the eigen object together with its vector count, dimension and eigenvalues.
 * The mode count is capped at the mesh's vertex count before Build is called. The REigenMesh
 * itself is passed downstream as a generic item so other components can consume it.
 */
using System;
using System.Linq;

using Grasshopper.Kernel;
using MillipedeShared;
using SawapanStatRhino;
using Rhino.Geometry;
using GH = Grasshopper;


namespace Millipede
{
    public class EIGEN_Build : GH_Component
    {
        public EIGEN_Build()
            : base("EigenSystem", "EigenSystem",
                "Builds the EigenSystem of the discrete Laplace Beltrami operator of a given mesh",
                "Millipede", "Eigen")
        {


        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }
        public override void CreateAttributes()
        {
            MillC_UICapsule at = new MillC_UICapsule(this);
            at.ComponentText = "EigenSystem";
            Attributes = at;
        }
        protected override void RegisterInputParams(GH.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            
            pManager.AddMeshParameter("Mesh", "MS", "Mesh", GH_ParamAccess.item);
            pManager.AddIntegerParameter("EigenModes", "Enum", "Number of EigenModes to compute [-1 = All]", 
                GH_ParamAccess.item, -1);
        }
        protected override void RegisterOutputParams(GH.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Eigensys", "Ei", "Eigensystem object", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Modes", "Modes", "Modes", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Dimensions", "Dimensions", "Dimensions", GH_ParamAccess.item);
            pManager.AddNumberParameter("EigenValues", "EigenValues", "EigenValues", GH_ParamAccess.list);
        }

        protected override void SolveInstance(GH.Kernel.IGH_DataAccess DA)
        {
            // Placeholder instance only; GetData replaces it, and a missing mesh stops the solve
            // with no outputs set.
            Mesh m = new Mesh();
            if (!DA.GetData<Mesh>(0, ref m)) return;
            int modes = -1;
            // The return value is ignored, so an unset input keeps -1.
            DA.GetData<int>(1, ref modes);
            REigenMesh eig = new REigenMesh();
            // Math.Min caps the request at the vertex count: 50 modes on a 30-vertex mesh becomes
            // 30, while -1 stays -1 because it is smaller than any count.
            eig.Build(m, Math.Min(modes,m.Vertices.Count));
            DA.SetData(0, eig);
            DA.SetData(1, eig.NumberOfVectors);
            DA.SetData(2, eig.N);
            DA.SetDataList(3, eig.Values);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("C399244F-48D6-4E4B-AB5A-AD54A2F95958"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.eigen; }
        }
    }
}
