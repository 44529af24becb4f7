/*
 * Two Grasshopper components that read results from a 2D finite-element model, which arrives as a
 * wrapped generic object. Each component unwraps input 0 and returns early, leaving its outputs
 * without data, unless the value is an RStatSystem2D. The node component walks the model's node
 * collection once and emits a location and a displacement vector for each node, so its two output
 * lists stay index-aligned. The contour component passes an iso value and a deflection amount to
 * the model's GetContour and outputs the line segments it returns.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using SawapanStatica;
using SawapanStatRhino;
using MillipedeShared;

namespace Millipede
{
    /// <summary>
    /// Turns each node of a 2D model into a point and an in-plane displacement vector.
    /// </summary>
    public class MillC_Topo2DResultsNodes : GH_Component
    {
        public MillC_Topo2DResultsNodes() : base("2D Node Results", "2D Node Results", "2D Node Results", "Millipede", "Topostruct2D") {}
        public override GH_Exposure Exposure
        {
            get
            {
                // Puts this component in the fifth exposure group of its subcategory; the contour
                // component below uses the sixth.
                return GH_Exposure.quinary;
            }
        }
        #region Attributes
        public override void CreateAttributes()
        {
            Attributes = new MillC_UICapsule(this);
        }
        #endregion

        #region Input and output
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Locations", "P", "Locations", GH_ParamAccess.list);
            pManager.AddVectorParameter("Displacements", "DU", "Displacements", GH_ParamAccess.list);
        }
        #endregion

        #region Solution
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region input handling
            Grasshopper.Kernel.Types.GH_ObjectWrapper goo = new Grasshopper.Kernel.Types.GH_ObjectWrapper();
            // GetData returns false for a disconnected or empty input, and the next line rejects a
            // value of any other type; in both cases no output is set.
            if (!DA.GetData(0, ref goo)) return;
            if (!(goo.Value is RStatSystem2D)) return;
            RStatSystem2D obj = goo.Value as RStatSystem2D;
            #endregion

            List<Point3d> pts = new List<Point3d>();
            List<Vector3d> dus = new List<Vector3d>();

            // One pass fills both lists in the same order, so index i of Locations and index i of
            // Displacements refer to the same node.
            foreach (StatNode2D nd in obj.Nodes.Values)
            {
                pts.Add(nd.p.ToPoint3d());
                // Only the x and y parts of the node displacement are used; z is set to 0, so
                // every vector lies in the XY plane.
                dus.Add(new Vector3d(nd.u.x,nd.u.y,0));
            }

            DA.SetDataList(0, pts);
            DA.SetDataList(1, dus);
        }
        #endregion

        #region ComponentGuid
        public override Guid ComponentGuid
        {
            get { return new Guid("{237e141e-ea94-4c2d-b7e7-9ed5c506cfb9}"); }
        }
        #endregion

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.resnodes;
            }
        }

    }

    public class MillC_Topo2DResultsContours : GH_Component
    {
        public MillC_Topo2DResultsContours()
            : base("2D Iso Contour", "2D Iso Contour", "2D Iso Contour", "Millipede", "Topostruct2D") { }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.senary;
            }
        }

        #region Attributes
        public override void CreateAttributes()
        {
            Attributes = new MillC_UICapsule(this);
        }
        #endregion

        #region Input and output
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
            // Both numeric inputs have defaults, so the component solves with only the model
            // connected, using deflection 0.0 and iso value 0.5.
            pManager.AddNumberParameter("Deflection", "D", "Deflection", GH_ParamAccess.item,0.0);
            pManager.AddNumberParameter("Iso Contour Value", "Iso", "Iso Contour Value", GH_ParamAccess.item, 0.5);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.Register_LineParam("Contour", "Contour", "Contour");
        }
        #endregion

        #region Solution
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region input handling
            Grasshopper.Kernel.Types.GH_ObjectWrapper goo = new Grasshopper.Kernel.Types.GH_ObjectWrapper();
            if (!DA.GetData(0, ref goo)) return;
            if (!(goo.Value is RStatSystem2D)) return;
            RStatSystem2D obj = goo.Value as RStatSystem2D;

            double def = 0.0;
            double iso = 0.5;
            // The return values are ignored, so if an input yields no data, the local defaults 0.0
            // and 0.5 are used.
            DA.GetData(1, ref def) ; 
            DA.GetData(2, ref iso);
            #endregion

            // The iso value is passed first and the deflection second, the reverse of the input
            // order.
            List<Line> isos = obj.GetContour(iso, def);

            DA.SetDataList(0, isos);
        }
        #endregion

        #region ComponentGuid
        public override Guid ComponentGuid
        {
            get { return new Guid("{cc294306-f118-4795-918d-67b0601382e0}"); }
        }
        #endregion

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.meshcontours;
            }
        }

    }
}
