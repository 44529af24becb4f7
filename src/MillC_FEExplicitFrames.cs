/*
 * Grasshopper component that builds one FeFrameElement from two end points and a cross section,
 * with an optional linear load vector and up vector. The element is created only when the
 * cross-section input wraps a StatCrossSection; otherwise the solve ends with no output. Load and
 * up vector are copied onto the element only when their inputs yield data, so otherwise the
 * element keeps its own values.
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
    public class MillC_FEExplicitFrames : GH_Component
    {
        public MillC_FEExplicitFrames()
            : base(
            "Fe Frame Element",
            "Frame Element",
            "Definition of single Frame Element[beam, column etc...]",
            "Millipede", "FESystem")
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
            MillipedeShared.MillC_UICapsule attr = new MillipedeShared.MillC_UICapsule(this);
            this.Attributes = attr;
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("P0", "P0", "Start Point", GH_ParamAccess.item);
            pManager.AddPointParameter("P1", "P1", "End Point", GH_ParamAccess.item);
            pManager.AddGenericParameter("CrossSection", "CS", "Cross Section", GH_ParamAccess.item);
            // Defaults to the zero vector, so an unconnected load input still yields data and sets
            // a zero load.
            pManager.AddVectorParameter("Linear Load", "L", "Linear Load in N/m", GH_ParamAccess.item, Vector3d.Zero);
            // Defaults to world Z, which is then used to orient the cross section.
            pManager.AddVectorParameter("Up Vector", "UV", "Up vector for cross section alignment", GH_ParamAccess.item, Vector3d.ZAxis);
            
            // Marking the load and up-vector inputs optional lets the component run while they are
            // disconnected.
            this.Params.Input[3].Optional = true;
            this.Params.Input[4].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Frame Element", "FEFrame", "Frame Element", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d p0 = new Point3d();                      // start point
            Point3d p1 = new Point3d();                      // end point
            GH_ObjectWrapper cswrapper = new GH_ObjectWrapper();
            Vector3d v = new Vector3d();                     // vector in space
            Vector3d up = new Vector3d();                     // vector in space

            if (!DA.GetData(0, ref p0)) { return; }
            if (!DA.GetData(1, ref p1)) { return; }
            if (!DA.GetData(2, ref cswrapper)) { return; }

            // The as-cast gives null for any wrapped object that is not a StatCrossSection, and
            // the next check turns that into an early return.
            StatCrossSection cs = cswrapper.Value as StatCrossSection;

            if (cs == null)
            {
                return;
            }
            FeFrameElement ele = new FeFrameElement();
            ele.P0 = p0;
            ele.P1 = p1;
            ele.CrossSection = cs;

            // Because inputs 3 and 4 carry defaults, GetData normally succeeds here and overwrites
            // the element's own value; the branch is skipped only when no value can be read.
            if(DA.GetData(3, ref v))
            {
                ele.AppliedLoad = v;
            }
            if(DA.GetData(4, ref up))
            {
                ele.UpVector = up;
            }

           // The element itself is the output; it is not wrapped in a goo type here.
           DA.SetData(0, ele);
        }
        #region I/O settings
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{3ca8faf4-d468-4e35-9c5a-e4e1ced55315}");
            }
        }
        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.FeaXframe;
            }
        }
        #endregion
    }
}
