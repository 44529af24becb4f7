/*
 * Reads model components from one list input in two passes: regions are added before BuildSystem,
 * and load cases are attached only after it, then applied. The X resolution is clamped before the
 * grid is built. Outputs are the model, the centres of its cubes and its element size. The solve
 * also records the length of the largest applied node load, so the viewport preview can scale load
 * arrows to fit within one cell.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;


using SawapanStatRhino;
using SawapanStatica;
namespace Millipede
{
    /// <summary>
    /// Builds a voxel 3D topology model from regions and load cases, then previews its loads and
    /// supports. Each solve builds a new model and outputs it; the field keeps the last one for the
    /// preview.
    /// </summary>
    public class MillC_Topostruct3D : GH_Component
    {
        /// <summary>
        /// Length of the largest applied node load from the last solve, or 0 when no node is
        /// loaded. DrawViewportWires divides by it to scale arrows.
        /// </summary>
        private double maximumload;

        /// <summary>
        /// Starts as an empty system, so the preview has nodes to iterate, none, before the first
        /// solve.
        /// </summary>
        private RStatSystem3D FESystem = new RStatSystem3D();

        public MillC_Topostruct3D()
          : base("Topostruct 3D model", "Topostruct 3D",
              "Topostruct 3D model",
              "Millipede", "Topostruct3D")
        {
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }
        public override void CreateAttributes()
        {
            MillipedeShared.MillC_UICapsule uiX = new MillipedeShared.MillC_UICapsule(this);
            uiX.BGColor = System.Drawing.Color.Black;
            Attributes = uiX;
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Model Components", "M", "All the components that make up this model [support, load, density, regions etc...]", GH_ParamAccess.list);
            pManager.AddIntegerParameter("XResolution", "XR", "Number of cells along X", GH_ParamAccess.item, 12);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
            pManager.AddPointParameter("Cell Centres", "CP", "Cell Centres", GH_ParamAccess.list);
            pManager.AddNumberParameter("Cell size", "Size", "Cell size", GH_ParamAccess.item);
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Support ticks reach 0.2 of the element size to each side of the node.
            double r = FESystem.ElementSize * 0.2;
            double loadScale = 1;
            // With no loads the scale stays 1 and the division is skipped. Otherwise the largest
            // load draws 0.9 cells long: element size 2 and a maximum load of 500 give a scale of
            // 0.0036 and an arrow of 1.8.
            if (maximumload > 0)
            {
                loadScale = FESystem.ElementSize * 0.9 / maximumload;
            }

            foreach (StatNode3D n in FESystem.Nodes.Values)
            {
                // Only nodes with a nonzero load get an arrow, drawn from the node along the
                // scaled load vector.
                if (n.AppliedLoad.x != 0 || n.AppliedLoad.y != 0 || n.AppliedLoad.z != 0)
                {
                    args.Display.DrawLine(n.p.ToPoint3d(), (n.p + n.AppliedLoad * loadScale).ToPoint3d(), System.Drawing.Color.DodgerBlue, 1);
                }
                // SupportType is a bit mask, so a node fixed along several axes gets one red tick
                // per fixed axis.
                if ((n.SupportType & SUPPORTTYPES.XFIXED) != 0)
                {
                    args.Display.DrawLine(new Point3d(n.p.x - r, n.p.y, n.p.z), new Point3d(n.p.x + r, n.p.y, n.p.z), System.Drawing.Color.Red, 1);
                }
                if ((n.SupportType & SUPPORTTYPES.YFIXED) != 0)
                {
                    args.Display.DrawLine(new Point3d(n.p.x, n.p.y - r, n.p.z), new Point3d(n.p.x, n.p.y + r, n.p.z), System.Drawing.Color.Red, 1);
                }
                if ((n.SupportType & SUPPORTTYPES.ZFIXED) != 0)
                {
                    args.Display.DrawLine(new Point3d(n.p.x, n.p.y, n.p.z - r), new Point3d(n.p.x, n.p.y, n.p.z + r), System.Drawing.Color.Red, 1);
                }

            }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Grasshopper.Kernel.Types.GH_ObjectWrapper> gh_typewrapperlist = new List<Grasshopper.Kernel.Types.GH_ObjectWrapper>();
            if (!DA.GetDataList(0, gh_typewrapperlist)) return;

            int xcellcount = 12;
            if (!DA.GetData(1, ref xcellcount)) return;

            // Each solve builds a model of its own, so nothing piles up on a recompute and the
            // models of several iterations do not overwrite one another.
            FESystem = new RStatSystem3D();


            foreach (Grasshopper.Kernel.Types.GH_ObjectWrapper gh_typewrapper in gh_typewrapperlist)
            {
                // First pass: only regions are taken, and they must be in place before
                // BuildSystem.
                if (gh_typewrapper.Value is RstatRegion3D) FESystem.AddRegion((RstatRegion3D)gh_typewrapper.Value);
            }


            // Clamps the resolution to 2..200 cells along X. For example, 1 becomes 2 and 500
            // becomes 200.
            if (xcellcount < 2) xcellcount = 2;
            if (xcellcount > 200) xcellcount = 200;

            FESystem.BuildSystem(xcellcount);

            foreach (Grasshopper.Kernel.Types.GH_ObjectWrapper gh_typewrapper in gh_typewrapperlist)
            {
                // Second pass, run after BuildSystem. Wrapped values that are neither regions nor
                // load cases are ignored in both passes.
                if (gh_typewrapper.Value is RStatLoadCase) (gh_typewrapper.Value as RStatLoadCase).ApplyToSystem(FESystem);
            }

            for (int i = 0; i < FESystem.LoadCases.Count; i++)
            {
                // Applies every load case the system now holds, passing false as the second
                // argument.
                FESystem.LoadCases[i].Apply(FESystem, false);
            }


            List<Point3d> pts = new List<Point3d>();
            foreach (StatCube c in FESystem.Cubes.Values)
            {
                pts.Add(c.CentrePoint.ToPoint3d());
            }


            FESystem.UpdatePropertiesFromRegions();

            maximumload = 0;
            // Compares squared lengths and takes a single square root at the end. For example,
            // loads of length 3 and 5 leave 25, which becomes 5.
            foreach (StatNode3D n in FESystem.Nodes.Values)
            {
                if (n.AppliedLoad.LengthSquared > maximumload) maximumload = n.AppliedLoad.LengthSquared;
            }
            maximumload = Math.Sqrt(maximumload);

            DA.SetData(0, FESystem);
            DA.SetDataList(1, pts);
            DA.SetData(2, FESystem.ElementSize);
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{2f3771fd-a41e-4fba-b890-1b0b66b48484}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Millipede.Properties.Resources.topo3d;
            }
        }
    }
}
