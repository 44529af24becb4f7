/*
 * Grasshopper component that passes a mesh and an optional per-vertex vector field to its base
 * class's shared reparameterization step. Supplied field vectors are converted to C_vector, one
 * per mesh vertex; when the field input is empty, RepSolveInstance receives null instead.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using System.Windows.Forms;

using SawapanStatRhino;
using SawapanStatica;

namespace Millipede
{
    public class MillC_GeomReparam : ReparamTypeComponent
    {
        public MillC_GeomReparam()
            : base(
            "Reparameterization",
            "Reparameterization",
            "Mesh Reparameterization",
            "Millipede", "Parameterization")
        {
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;

            }
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("mesh", "mesh", "mesh", GH_ParamAccess.item);
            pManager.AddVectorParameter("field", "field", "field", GH_ParamAccess.list);
            // Making the field optional lets the component run with only a mesh connected.
            this.Params.Input[1].Optional = true;
            // The base-class parameters are registered after the mesh and field, so they take the
            // following input indices.
            this.RepRegisterInputParams(pManager);

            
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            this.RepRegisterOutputParams(pManager);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh m = null;
            List<Vector3d> vectors = new List<Vector3d>();

            if (!DA.GetData(0, ref m)) { return; }
     
            
            // When GetDataList returns false because there is no field data, the null-field path
            // below is taken.
            if (DA.GetDataList(1, vectors))
            {
                List<C_vector> cvectors = new List<C_vector>();
                // The loop runs over the vertex count and reads vectors at the same index, so the
                // field list must hold one vector per vertex in vertex order; a mesh with 100
                // vertices needs field items 0 to 99.
                for (int i = 0; i < m.Vertices.Count; i++)
                {
                    cvectors.Add(new C_vector(vectors[i].X, vectors[i].Y, vectors[i].Z));
                }

                this.RepSolveInstance(DA, m, cvectors);
            }
            else
            {
                this.RepSolveInstance(DA, m, null);
            }
        }
        #region I/O settings
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{92418b08-da46-4b37-9e40-4d72af5aaa7b}");
            }
        }
        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.reparam;
            }
        }
        #endregion
    }
}
