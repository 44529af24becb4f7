/*
 * Wraps one boundary curve and a void flag into an RStatBoundary2D region object and passes it on
 * through a generic output. The curve input is required. The void flag falls back to false when
 * unset, so without it the region counts as solid.
 */
using System;
using Rhino.Geometry;
using Grasshopper.Kernel;

using SawapanStatica;
using SawapanStatRhino;
using MillipedeShared;

namespace Millipede
{
    /// <summary>
    /// Represents a component for defining a 2D boundary region. 
    /// This component inherits from the GH_Component class from Grasshopper, 
    /// which is a visual programming language for 3D modeling.
    /// </summary>
    public class MillC_Topo2DRegionBoundary : GH_Component
    {
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        public MillC_Topo2DRegionBoundary()
            : base("2D boundary Region", "Boundary",
            "2D boundary Region",
            "Millipede", "Topostruct2D")
        {
        }

        public override void CreateAttributes()
        {
            var capsule = new MillC_UICapsule(this);
            // Turning off FillBack before the capsule is assigned is the only difference from the
            // capsule used by the result components.
            capsule.FillBack = false;
            Attributes = capsule;
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Boundary", "Boundary", "Boundary [Curve]", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Is Void", "IsVoid", "if true region is a void", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Boundary Region", "BReg", "Boundary Region", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve bd = null;
            // Without a curve the solve stops and no region is emitted.
            if (!DA.GetData(0, ref bd)) return;

            bool b_isVoid = false;
            // The return value is ignored here. If the flag cannot be read, b_isVoid keeps its
            // initial false and the region is built as solid rather than as a void.
            DA.GetData(1, ref b_isVoid);

            // The curve goes to RStatBoundary2D exactly as read from the input, together with the
            // flag; every solve builds a new region object.
            var reg = new RStatBoundary2D(bd, b_isVoid);

            DA.SetData(0, reg);
        }

        public override Guid ComponentGuid
        {
            // This GUID identifies the component in saved definitions, so changing it stops
            // existing files from finding it.
            get { return new Guid("{829e6167-bd83-48e4-a271-beff25c50aee}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.T2dBound; }
        }
    }
}
