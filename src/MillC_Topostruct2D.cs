/*
 * Builds a 2D finite-element model from the region and load-case objects wired into it, and
 * previews its loads and supports in the viewport. SolveInstance creates a fresh RStatSystem2D,
 * adds regions, meshes it at a clamped X resolution and registers load cases. It then updates node
 * properties and records the largest in-plane load. The model and that maximum are kept in fields,
 * which DrawViewportWires reads to scale load arrows and size support marks.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using System.Drawing;
using SawapanStatica;
using Grasshopper;
using MillipedeShared;
using Rhino.Geometry;
using SawapanStatRhino;

namespace Millipede 
{
    public class MillC_Topostruct2D : GH_Component 
    {
        public MillC_Topostruct2D()
            : base("Topostruct 2D model", "Topostruct 2D", "Topostruct 2D model", "Millipede", "Topostruct2D")
        {
        }

        public override GH_Exposure Exposure
        {
          get{return GH_Exposure.tertiary;}
        }

        public override void CreateAttributes()
        {
            MillC_UICapsule Capsule = new MillC_UICapsule(this);
            Capsule.BGColor = System.Drawing.Color.Black;
            m_attributes = Capsule;
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Model Components", "M", "All the components that make up this model [support, load, density, regions etc...]", GH_ParamAccess.list);
            pManager.AddIntegerParameter("XResolution", "XR", "Number of cells along X", GH_ParamAccess.item, 12);
         }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
            pManager.AddPointParameter("Cell Centres", "CP", "Cell Centres", GH_ParamAccess.list);
            pManager.AddNumberParameter("Cell size", "Size", "Cell size", GH_ParamAccess.item);
        }


        /// <summary>
        /// Largest in-plane load magnitude from the last solve; it is zero when no node carries
        /// load.
        /// </summary>
        double maximumload;
        /// <summary>
        /// Starts as an empty model, so a preview drawn before the first solve iterates over no
        /// nodes instead of hitting a null.
        /// </summary>
        RStatSystem2D FESystem = new RStatSystem2D();
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
          double cs;
          // Support marks extend 20% of the element size to either side of the node.
          cs = FESystem.ElementSize * 0.2;
          double LoadScale = 1;

          if (maximumload > 0)
          {
            // Scales loads so the largest arrow is 0.9 of an element long. With element size 2 and
            // maximum load 40, LoadScale is 0.045, and a load of 20 draws 0.9 long.
            LoadScale = FESystem.ElementSize *.9/ maximumload;
          }

          foreach (var nd in FESystem.Nodes.Values)
          {
            // Arrows start at the node and point along the load; nodes with no in-plane load get
            // no arrow.
            if (nd.AppliedLoad.x != 0 || nd.AppliedLoad.y != 0)
            {
              args.Display.DrawLine(new Point3d(nd.p.x, nd.p.y, 0), new Point3d(nd.p.x + nd.AppliedLoad.x * LoadScale, nd.p.y + nd.AppliedLoad.y * LoadScale, 0), System.Drawing.Color.DodgerBlue, 2);
            }

            #region Draw Supports
            // An X flag draws a horizontal red tick and a Y flag draws a vertical one; no other
            // flags are drawn.
            if ((nd.SupportType & BOUNDARYCONDITIONS.NODE_X) != 0)
            {
              args.Display.DrawLine(new Point3d(nd.p.x - cs, nd.p.y, 0), new Point3d(nd.p.x + cs, nd.p.y, 0), Color.Red, 1);
            }
            if ((nd.SupportType & BOUNDARYCONDITIONS.NODE_Y) != 0)
            {
              args.Display.DrawLine(new Point3d(nd.p.x , nd.p.y-cs, 0), new Point3d(nd.p.x, nd.p.y+cs, 0), Color.Red, 1);
            }
            #endregion
          }


        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Grasshopper.Kernel.Types.GH_ObjectWrapper> items = new List<Grasshopper.Kernel.Types.GH_ObjectWrapper>();
            if (!DA.GetDataList(0, items)) return;

            int xres = 12;
            // Returns without output when the resolution read fails. The 12 here is only the
            // initial value passed by ref.
            if (!DA.GetData(1, ref xres)) return;

            // Each solve builds a model of its own, so nothing piles up on a recompute and the
            // models of several iterations do not overwrite one another.
            FESystem = new RStatSystem2D();

            // Regions (boundaries among them) are added before BuildSystem, which takes its extent from them.
            foreach (Grasshopper.Kernel.Types.GH_ObjectWrapper item in items)
            {
                if (item.Value is RstatRegion2D) FESystem.AddRegion((RstatRegion2D)item.Value);
            }

            // Clamped to 2 through 200 cells along X: an input of 1 becomes 2, and 500 becomes
            // 200.
            if (xres < 2) xres = 2;
            if (xres > 200) xres = 200;

            FESystem.BuildSystem(xres);

            // The load cases are registered only: UpdatePropertiesFromRegions puts the current one on the nodes.
            foreach (Grasshopper.Kernel.Types.GH_ObjectWrapper item in items)
            {
                if (item.Value is RStatLoadCase) (item.Value as RStatLoadCase).ApplyToSystem(FESystem);
            }

            // Centres in Quads.Values order, the order of every per-cell list downstream.
            List<Point3d> pts = new List<Point3d>();
            foreach (StatPlate2DSquare q in FESystem.Quads.Values)
            {
                pts.Add(q.CentrePoint.ToPoint3d());
            }

            FESystem.UpdatePropertiesFromRegions();

            // Only the in-plane load components count, as in the preview.
            maximumload = 0;
            foreach (StatNode2D n in FESystem.Nodes.Values)
            {
                // Squared lengths are compared and the root is taken once. Loads (3,4) and (0,2)
                // give 25 and 4, so maximumload ends at 5.
                double l2 = n.AppliedLoad.x * n.AppliedLoad.x + n.AppliedLoad.y * n.AppliedLoad.y;
                if (l2 > maximumload) maximumload = l2;
            }
            maximumload = Math.Sqrt(maximumload);

            // The output refers to the same model held in the field, which the preview keeps
            // drawing.
            DA.SetData(0, FESystem);
            DA.SetDataList(1, pts);
            DA.SetData(2, FESystem.ElementSize);
        }
    

        #region internals

        public override Guid ComponentGuid
        {
            get { return new Guid("{CDD5F431-9C55-470E-9EFA-FEB200EB9977}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.topo2d; }
        }
        #endregion

    }
}
