/*
 * Builds an RStatBoundary3D region from a Brep on a generic input plus a void flag, and emits it
 * through a generic output. Because the input is generic, SolveInstance itself checks that the
 * incoming value is a GH_Brep and unwraps the Brep it holds. Any other value ends the solve with
 * no output and no message.
 */
using System;
using Rhino.Geometry;
using Grasshopper.Kernel;

using System.Windows.Forms;

using SawapanStatica;
using SawapanStatRhino;
using MillipedeShared;

namespace Millipede
{
    /// <summary>
    /// Represents a component for defining a 3D boundary region in the Millipede software for structural analysis and design optimization.
    /// This component inherits from the GH_Component class from Grasshopper, which is a visual programming language for 3D modeling.
    /// </summary>
    public class MillC_Topo3DRegionBoundary : GH_Component
    {
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        public MillC_Topo3DRegionBoundary()
            : base("3D boundary Region", "Boundary",
                "3D boundary Region",
                "Millipede", "Topostruct3D")
        {
        }

        public override void CreateAttributes()
        {
            var capsule = new MillC_UICapsule(this);
            capsule.FillBack = false;
            Attributes = capsule;
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Registered as a generic parameter, so Grasshopper converts nothing. The type test in
            // SolveInstance alone decides what counts as a boundary.
            pManager.AddGenericParameter("Boundary", "Boundary", "Boundary [Polysurface]", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Is Void", "IsVoid", "if true region is a void", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Boundary Region", "BReg", "Boundary Region", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            object bd = null;
            if (!DA.GetData(0, ref bd)) return;
            // Only values that arrive already wrapped as GH_Brep pass. Other goo, such as a mesh
            // wrapper, is turned away silently because no conversion to Brep is attempted.
            if (!(bd is Grasshopper.Kernel.Types.GH_Brep)) return;
            // The Value property of the wrapper yields the Rhino Brep handed on to the region.
            var mpoly = (bd as Grasshopper.Kernel.Types.GH_Brep).Value;

            bool b_isVoid = false;
            // The return value is ignored, so an unread flag leaves b_isVoid at false and the
            // region counts as solid.
            DA.GetData(1, ref b_isVoid);

            var reg = new RStatBoundary3D(mpoly, b_isVoid);

            DA.SetData(0, reg);
        }

        public override Guid ComponentGuid
        {
            // This GUID identifies the component in saved definitions, so changing it stops
            // existing files from finding it.
            get { return new Guid("{26ae7d91-3db7-4a06-9e26-42e790819d42}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.T3dBound; }
        }
    }
}
