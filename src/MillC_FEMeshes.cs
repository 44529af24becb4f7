/*
 * Grasshopper component that bundles one mesh with a material, a thickness and optional area loads
 * into an FEMesh object for shell elements. The first three inputs are required. If any of them is
 * missing, or the material input does not hold a StatMaterial, the solve returns without output.
 * The two load inputs are copied onto the FEMesh only when GetData reports a value.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using SawapanStatica;
using SawapanStatRhino;

namespace Millipede
{
    public class MillC_FEMeshes : GH_Component
    {
        public MillC_FEMeshes()
          : base("FE Mesh", "FEMesh",
              "Meshes to be converted to a colleciton of shell elements",
              "Millipede", "FESystem")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }
        public override void CreateAttributes()
        {
            MillipedeShared.MillC_UICapsule uiX = new MillipedeShared.MillC_UICapsule(this);
            uiX.ComponentText = "FEMesh";
            Attributes = uiX;
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Meshes", "MS", "Meshes", GH_ParamAccess.item);
            pManager.AddGenericParameter("Material", "MAT", "Material", GH_ParamAccess.item);
            pManager.AddNumberParameter("Thickness", "T", "Thickness", GH_ParamAccess.item);
            pManager.AddVectorParameter("Area Load", "L", "Area Load in N/m²", GH_ParamAccess.item, Vector3d.Zero);
            pManager.AddNumberParameter("Normal Area Load", "LN", "Normal Area Load in N/m²", GH_ParamAccess.item, 0);

            // Inputs 3 and 4 are optional. Because they have defaults, an unwired input still
            // reads as the zero vector or zero, and that value is assigned.
            pManager[3].Optional = true;
            pManager[4].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("FEMesh", "Fm", "Mesh with material properties", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Grasshopper.Kernel.Types.GH_Mesh ghmesh = new Grasshopper.Kernel.Types.GH_Mesh();
            Grasshopper.Kernel.Types.GH_ObjectWrapper wrapper = new Grasshopper.Kernel.Types.GH_ObjectWrapper();
            double thickness = 0;

            if (!DA.GetData(0, ref ghmesh)) return;
            if (!DA.GetData(1, ref wrapper)) return;
            if (!DA.GetData(2, ref thickness)) return;

            // `as` yields null for any other wrapped type, which ends the solve here instead of
            // building a mesh with no material.
            StatMaterial mat = wrapper.Value as StatMaterial;
            if (mat == null) return;

            FEMesh m = new FEMesh();
            // Stores the mesh held by the GH_Mesh wrapper. Thickness is taken as given, with no
            // check here for zero or negative values.
            m.m = ghmesh.Value;
            m.Material = mat;
            m.Thickness = thickness;

            Vector3d load = new Vector3d();
            double normalareaload = 0;
            // Each setter runs only when GetData succeeds, so a failed read leaves the load FEMesh
            // starts with.
            if (DA.GetData(3, ref load)) m.AppliedAreaLoad = load;
            if (DA.GetData(4, ref normalareaload)) m.NormalAreaLoad = normalareaload;


            DA.SetData(0, m);
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{d4401cf6-484a-40da-80dd-f1acc6695781}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Millipede.Properties.Resources.FEAMesh;
            }
        }
    }
}
