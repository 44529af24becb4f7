/*
 * Defines two Grasshopper components and a helper class. The FEA System component gathers model
 * parts from one flattened list along with subdivision and tolerance settings. It loads them into
 * a PreSystemModel that is kept between solves, then processes that model into a new RStatSystem,
 * which becomes the output. The 3D Load Region component pairs a Brep with a load vector in an
 * RStatLoadRegion3D. Tvex adds up weighted in-plane directions, measured in a local coordinate
 * system, into a symmetric tensor.
 */
using MillipedeShared;
using SawapanStatRhino;
using SawapanStatica;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Millipede
{
    public class MillC_FEASystem : Grasshopper.Kernel.GH_Component
    {
        /// <summary>
        /// One instance serves every solve of this component, so its contents must be reset at the
        /// start of each SolveInstance.
        /// </summary>
        PreSystemModel presys = new PreSystemModel();
        public MillC_FEASystem() : base("FEA System", "FEA System", "Finite Element System [frames and shells]", "Millipede", "FESystem") { }

        public override Grasshopper.Kernel.GH_Exposure Exposure { get { return Grasshopper.Kernel.GH_Exposure.tertiary; } }
        public override void CreateAttributes()
        {
            MillC_UICapsule att = new MillC_UICapsule(this);
            att.ComponentImage = Properties.Resources.construction;
            att.BGColor = System.Drawing.Color.Black;
            m_attributes = att;
        }

        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Model Components", "M", "All the components that make up this model [geometry, properties, regions etc...]", Grasshopper.Kernel.GH_ParamAccess.list);
            pManager.AddBooleanParameter("Intersect added curves", "CX", "if true all added curves are intersected and split", Grasshopper.Kernel.GH_ParamAccess.item,true);
            pManager.AddNumberParameter("Merge tolerance", "TOL","Tolerance used for curve intersection and node merging", Grasshopper.Kernel.GH_ParamAccess.item, 0.0001);
            pManager.AddNumberParameter("Minimum Curve Span", "Minc", "Minimum length of curve segments", Grasshopper.Kernel.GH_ParamAccess.item, 0.05);
            pManager.AddNumberParameter("Maximum Curve Span", "Maxc", "Maximum length of curve segments", Grasshopper.Kernel.GH_ParamAccess.item, 10000);
            pManager.AddNumberParameter("Curve Tolerance", "CTOL", "Tolerance used for curve conversion to polylines", Grasshopper.Kernel.GH_ParamAccess.item, 0.1);

            // Flattening collapses any tree input into one list, so a single solve builds one
            // model from every branch instead of one model per branch.
            Params.Input[0].DataMapping = Grasshopper.Kernel.GH_DataMapping.Flatten;
        }

        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", Grasshopper.Kernel.GH_ParamAccess.item);
        }

        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            List<Grasshopper.Kernel.Types.GH_ObjectWrapper> comps = new List<Grasshopper.Kernel.Types.GH_ObjectWrapper>();
            bool intcur = false;
            double tol = 0, tolcur = 0, mince = 0, maxce = 0;
            // If any input cannot be read, the solve stops and no model is output; inputs 1 to 5
            // have defaults, so they normally resolve.
            if (!DA.GetDataList(0, comps)) return;
            if (!DA.GetData(1, ref intcur)) return;
            if (!DA.GetData(2, ref tol)) return;
            if (!DA.GetData(3, ref mince)) return;
            if (!DA.GetData(4, ref maxce)) return;
            if (!DA.GetData(5, ref tolcur)) return;

            // presys is a field reused across solves; clearing it first keeps parts added in an
            // earlier solve out of this one. Each solve outputs a model of its own, so the models
            // of several iterations do not overwrite one another.
            presys.Clear();
            RStatSystem FESystem = new RStatSystem();

            presys.CurveSubdivmaxLength = maxce;
            presys.CurveSubdivminLength = mince;
            presys.CurveSubdivTolerance = tolcur;
            presys.IntersectCurves = intcur;
            // One tolerance drives both curve intersection and node merging; with the default
            // 0.0001, nodes closer than that are treated as one.
            presys.IntersectionTolerancce = tol;
            presys.NodeMergeTolerancce = tol;

            foreach (var comp in comps)
                presys.Add(comp.Value);

            // Proccess fills the freshly created FESystem, so each solve outputs a model of its
            // own.
            presys.Proccess(FESystem);
            DA.SetData(0, FESystem);
        }
        public override Guid ComponentGuid { get { return new Guid("{a649aa58-4b9a-4b3c-9f15-fe6ffb2a5f4c}"); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.FEASystem; } }
    }

    public class MillC_Topo3DRegionLoad : Grasshopper.Kernel.GH_Component
    {
        public MillC_Topo3DRegionLoad() : base("3D Load Region", "Load", "3D Load Region", "Millipede", "Topostruct3D") { }

        public override Grasshopper.Kernel.GH_Exposure Exposure { get { return Grasshopper.Kernel.GH_Exposure.secondary; } }
        public override void CreateAttributes()
        {
            MillC_UICapsule att = new MillC_UICapsule(this);
            att.FillBack = false;
            this.m_attributes = att;
        }

        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Boundary", "Boundary", "Boundary [Polysurface]", Grasshopper.Kernel.GH_ParamAccess.item);
            pManager.AddVectorParameter("Load", "L", "Load [N/m³]", Grasshopper.Kernel.GH_ParamAccess.item, new Rhino.Geometry.Vector3d(0, 0, -1));
        }

        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Load Region", "LReg", "Load Region", Grasshopper.Kernel.GH_ParamAccess.item);
        }

        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            object input = null;
            if (!DA.GetData(0, ref input)) return;
            // Any input other than a Brep ends the solve silently and leaves the output empty.
            if (!(input is Grasshopper.Kernel.Types.GH_Brep)) return;
            Rhino.Geometry.Brep brep = (input as Grasshopper.Kernel.Types.GH_Brep).Value;

            // The result of GetData is ignored; if the load cannot be read, the vector stays zero
            // instead of taking the (0,0,-1) default.
            Rhino.Geometry.Vector3d load = Rhino.Geometry.Vector3d.Zero;
            DA.GetData(1, ref load);

            RStatLoadRegion3D lreg = new RStatLoadRegion3D(brep, load);
            DA.SetData(0, lreg);
        }

        public override Guid ComponentGuid { get { return new Guid("{39a8e8ea-60dd-4a84-af01-1b5e8ba02d8a}"); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.T3dLoad; } }
    }

    class Tvex
    {
        /// <summary>
        /// Running weighted sum of the double-angle terms added by AddVector.
        /// </summary>
        public TensorSym t = new TensorSym();
        public Rhino.Geometry.Point3d p;
        /// <summary>
        /// Must be assigned before AddVector is called, since its Ex and Ey axes are read there.
        /// </summary>
        public CCoordSystem sys;
        /// <summary>
        /// Sum of the weights of accepted vectors only; vectors with no in-plane part add nothing
        /// here.
        /// </summary>
        public double totalweight;
        public void AddVector(Rhino.Geometry.Vector3d v,double weight)
        {
            // The products with sys.Ex and sys.Ey give the vector's in-plane components, and any
            // part normal to the plane is dropped.
            C_vector vn = v.ToCVector();

            double x = vn * sys.Ex;
            double y = vn * sys.Ey;

            double m = Math.Sqrt(x * x + y * y);

            // Normalising makes only direction count, with the weight alone setting the strength;
            // a vector normal to the plane has m equal to 0 and is skipped.
            if (m != 0)
            {
                x /= m;
                y /= m;
            }
            else return;

            // With (x,y) = (cos θ, sin θ), the terms are cos 2θ, sin 2θ and −cos 2θ, so the tensor
            // stays traceless and opposite vectors add the same amount. For example, ±Ex both give
            // (1,0,−1), while Ey gives (−1,0,1), which cancels Ex at equal weight.
            double xx = (2 * x * x) - 1;
            double xy = (2 * x * y);
            double yy = (1 - 2 * x * x);

            t.xx += xx*weight;
            t.xy += xy * weight;
            t.yy += yy * weight;
            totalweight += weight;
        }
    }
}
