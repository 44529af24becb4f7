/*
 * Grasshopper component that reads a 3D finite-element model and lists the location of each of its
 * nodes, with a matching vector. Input is accepted only when the wrapped object is an
 * RStatSystem3D; anything else returns early and sets no outputs. Both lists are filled in one
 * pass over the node dictionary's values, so item i of Locations and item i of Displacements
 * always come from the same node.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using SawapanStatRhino;
using SawapanStatica;
using MillipedeShared;
using System.Drawing;
using Millipede.Properties;
using System.Drawing.Imaging;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI;

namespace Millipede
{
    public class MillC_Topo3DResultsNodes : GH_Component
    {
        public MillC_Topo3DResultsNodes()
            : base("3D Node Results", "3D Node Results",
                "3D Node Results",
                "Millipede", "Topostruct3D")
        {
        }

        /// <summary>
        /// Quinary exposure puts the component in the fifth section of its subcategory panel.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }

        public override void CreateAttributes()
        {
            MillC_UICapsule UICapsule = new MillC_UICapsule(this);
            Attributes = UICapsule;
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Locations", "P", "Locations", GH_ParamAccess.list);
            pManager.AddVectorParameter("Displacements", "DU", "Displacements", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ObjectWrapper sw = new  GH_ObjectWrapper();
            // An early return here or on the type check below leaves both outputs without data for
            // this solution.
            if(!DA.GetData(0,ref sw)) return;
            if(!(sw.Value is RStatSystem3D)) return;
            RStatSystem3D Ss = sw.Value as RStatSystem3D;
            List<Point3d> locl = new List<Point3d>();
            List<Vector3d> displ = new List<Vector3d>();
            foreach (StatNode3D n in Ss.Nodes.Values)
            {
                locl.Add(n.p.ToPoint3d());
                displ.Add(new Vector3d(n.u.x,n.u.y,n.u.z));
            }
            DA.SetDataList(0, locl);
            DA.SetDataList(1, displ);
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component in saved definitions by this GUID, so changing
            // it stops existing files from finding the component.
            get { return new Guid("{c8600235-35ec-4d6a-9eab-af8c9ab202ad}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Resources.resnodes; }
        }
    }
}
