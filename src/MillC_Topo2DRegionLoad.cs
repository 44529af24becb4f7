using System;
using Rhino.Geometry;
using Grasshopper.Kernel;

using SawapanStatRhino;
using MillipedeShared;

namespace Millipede
{
    /// <summary>
    /// Represents a component for defining a 2D load region in structural analysis. 
    /// This region takes a boundary curve and a load vector. 
    /// </summary>
    public class MillC_Topo2DRegionLoad : GH_Component
    {

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        /// <summary>
        /// Initializes a new instance of the 'MillC_Topo2DRegionLoad' class.
        /// </summary>
        public MillC_Topo2DRegionLoad()
            : base("2D Load Region", "Load",
                "2D Load Region",
                "Millipede", "Topostruct2D")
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
            pManager.AddCurveParameter("Boundary", "Boundary", "Boundary [Curve]", GH_ParamAccess.item);
            // The default load points down the negative Y axis with magnitude 1.
            pManager.AddVectorParameter("Load", "L", "Load [N/m²]", GH_ParamAccess.item, new Vector3d(0, -1, 0));
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Load Region", "LReg", "Load Region", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve bd = null;
            // A missing boundary curve ends the solve with no region output.
            if (!DA.GetData(0, ref bd)) return;

            Vector3d load = Vector3d.Zero;
            DA.GetData(1, ref load);

            // Only X and Y reach the 2D region, and any Z component is discarded. For example, (2,
            // -5, 7) becomes (2, -5).
            var reg = new RStatLoadRegion2D(bd, new Vector2d(load.X, load.Y));

            DA.SetData(0, reg);
        }

        /// <value>
        /// Gets the component's GUID.
        /// </value>
        public override Guid ComponentGuid
        {
            // This GUID must stay unchanged so saved definitions keep finding this component.
            get { return new Guid("{d9b53aca-b250-4af9-8aaa-d7bfa1db7238}"); }
        }

        /// <value>
        /// Gets the icon of the component.
        /// </value>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.T2dLoad; }
        }
    }
}
