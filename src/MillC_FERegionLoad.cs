/*
 * Packs a boundary geometry and up to four load kinds into one FERegionLoad that downstream code
 * can apply to whatever lies inside the boundary. The boundary arrives as a generic object and is
 * accepted only as a box, a curve or a Brep; anything else ends the solve without output. Each
 * load is optional and is handed to the region only if it is present and larger than a small
 * threshold, so a region may carry any subset of node, line, area and normal area loads.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using MillipedeShared;
using Rhino;
using Rhino.Geometry;
using SawapanStatica;
using SawapanStatRhino;
using System;

namespace Millipede
{
    public class MillC_FERegionLoad : GH_Component
    {
        public MillC_FERegionLoad()
            : base("Load Region", "Load Region", "Boundary within which loads are applied", "Millipede", "FESystem")
        {

        }

        public override void CreateAttributes()
        {
            MillC_UICapsule c = new MillC_UICapsule(this);
            // FillBack is turned off for this capsule, while the quad element component keeps the
            // default capsule attributes.
            c.FillBack = false;
            m_attributes = c;
        }



        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary;
            }
        }

       
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Boundary", "Boundary", "Boundary [Closed planar curve or BBox or Polysurface", GH_ParamAccess.item);
            pManager.AddVectorParameter("Node Load", "Nodal", "Point Load to be applied to all nodes contained in boundary", GH_ParamAccess.item);
            pManager.AddVectorParameter("Line Load", "Linear", "Linear Load to be applied to all frame elements contained in boundary", GH_ParamAccess.item);
            pManager.AddVectorParameter("Area Load", "Areal", "Areal Load to be applied to all shell elements within boundary", GH_ParamAccess.item);
            pManager.AddNumberParameter("Areal Normal Load", "ANorm", "Normal Areal Load to be applied to all shell elements within boundary", GH_ParamAccess.item);
pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
}           

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Load Region", "LReg", "Load Region", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            object boundary = null;
            if (!DA.GetData<object>(0, ref boundary)) { return; }
            // The type test comes before the region is created, so an unsupported boundary, such
            // as a point, leaves the output empty rather than emitting a region with no geometry.
            if (!(boundary is GH_Box || boundary is GH_Curve || boundary is GH_Brep)) { return; }
            FERegionLoad f = new FERegionLoad();
            if (boundary is GH_Box) { f.Geom = (boundary as GH_Box).Value; }
            else if (boundary is GH_Curve) { f.Geom = (boundary as GH_Curve).Value; }
            else if (boundary is GH_Brep) { f.Geom = (boundary as GH_Brep).Value; }

            Vector3d v_nodal = new Vector3d();

            if (DA.GetData<Vector3d>(1, ref v_nodal))
            {
                // SquareLength is compared with 1E-14, so the vector length must exceed 1E-7; a
                // load of (0, 0, 1E-8) has squared length 1E-16 and is dropped as if it were
                // unwired.
                if (v_nodal.SquareLength > 1E-14) { f.SetNodeLoad(v_nodal); }
            }

            Vector3d v_line = new Vector3d();

            if (DA.GetData<Vector3d>(2, ref v_line))
            {
                if (v_line.SquareLength > 1E-14) { f.SetLineLoad(v_line); }
            }

            Vector3d v_area = new Vector3d();

            if (DA.GetData<Vector3d>(3, ref v_area))
            {
                if (v_area.SquareLength > 1E-14) { f.SetAreaLoad(v_area); }
            }

            double anorm = 0;
            if (DA.GetData<double>(4, ref anorm))
            {
                // The scalar normal load compares its absolute value with 1E-14 directly, so
                // negative loads such as -500 are kept with their sign.
                if (Math.Abs(anorm) > 1E-14) { f.SetAreaNormalLoad(anorm); }
            }

            DA.SetData(0, f);

        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{fa6c9de7-1660-449a-b024-6c662ef96bf1}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Millipede.Properties.Resources.FERegLoad;
            }
        }

    }
}
