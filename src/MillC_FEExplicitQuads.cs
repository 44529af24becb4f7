/*
 * Builds one quad shell finite element from four corner points, a material, a thickness and
 * optional area loads, and outputs it as a single item. SolveInstance reads the six required
 * inputs first and stops without output if any is missing or if the material input does not hold a
 * StatMaterial. The optional loads are read only after the element is filled, so they never block
 * its creation.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using SawapanStatica;
using SawapanStatRhino;
using System;
using MillipedeShared;

namespace Millipede
{
    public class MillC_FEExplicitQuads : GH_Component
    {
          public MillC_FEExplicitQuads()
            : base("Fe Quad Shell Element", "Quad Element", "Definition of single quad element", "Millipede", "FESystem")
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
            m_attributes = new MillC_UICapsule(this);

        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("P0", "P0", "Point 0", GH_ParamAccess.item);
            pManager.AddPointParameter("P1", "P1", "Point 1", GH_ParamAccess.item);
            pManager.AddPointParameter("P2", "P2", "Point 2", GH_ParamAccess.item);
            pManager.AddPointParameter("P3", "P3", "Point 3", GH_ParamAccess.item);
            pManager.AddGenericParameter("Material", "MAT", "Material", GH_ParamAccess.item);
            pManager.AddNumberParameter("Thickness", "T", "Thickness", GH_ParamAccess.item);
            pManager.AddVectorParameter("Area Load", "L", "Area Load in N/m²", GH_ParamAccess.item, Vector3d.Zero);
            pManager.AddNumberParameter("Normal Area Load", "LN", "Normal Area Load in N/m²", GH_ParamAccess.item, 0.0);
            // Inputs 6 and 7 carry defaults of a zero vector and 0.0, so an unwired load still
            // reaches SolveInstance and writes a zero load onto the element.
            pManager[6].Optional = true;
            pManager[7].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Quad", "FEQuad", "FE Quad", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d[] ps = new Point3d[4];
            GH_ObjectWrapper mat = new GH_ObjectWrapper();
            double thickness = 0;

            if (!DA.GetData<Point3d>(0, ref ps[0])) { return; }
            if (!DA.GetData<Point3d>(1, ref ps[1])) { return; }
            if (!DA.GetData<Point3d>(2, ref ps[2])) { return; }
            if (!DA.GetData<Point3d>(3, ref ps[3])) { return; }
            if (!DA.GetData<GH_ObjectWrapper>(4, ref mat)) { return; }
            if (!DA.GetData<double>(5, ref thickness)) { return; }

            // The generic material input is unwrapped and cast; any other wrapped type, such as a
            // plain number, makes the cast yield null and the component ends without output.
            StatMaterial M = mat.Value as StatMaterial;
            if (M == null) { return; }

            FeShellElement Q = new FeShellElement();
            // Corners are copied index for index, so the wiring order P0, P1, P2, P3 is the corner
            // order the element gets.
            Q.P[0] = ps[0];
            Q.P[1] = ps[1];
            Q.P[2] = ps[2];
            Q.P[3] = ps[3];
            Q.Material = M;
            Q.Thickness = thickness;
            Vector3d v_areal = new Vector3d();
            double v_norm = 0;
            // GetData returns false only when the optional input yields no value; in that case no
            // load is assigned here.
            if (DA.GetData<Vector3d>(6, ref v_areal))
            {
                Q.AppliedAreaLoad = v_areal;
            }
            if (DA.GetData<double>(7, ref v_norm))
            {
                Q.NormalAreaLoad = v_norm;
            }
            
            DA.SetData(0, Q);
            
        }


        public override Guid ComponentGuid
        {
            get { return new Guid("{3f06db3f-591b-4200-9936-9474d412c277}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Millipede.Properties.Resources.FEAXQuad;
            }
        }

    }
}
