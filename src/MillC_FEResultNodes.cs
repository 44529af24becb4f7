/*
 * Reads a finite element model and lists the position, displacement and rotation of each of its
 * nodes as Rhino points and vectors. One pass over the model's Nodes fills all three outputs as
 * parallel lists. The same index in each list therefore refers to the same node, in the model's
 * own node order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel;
using Rhino.Geometry;
using MillipedeShared;
using SawapanStatica;
using SawapanStatRhino;

namespace Millipede
{
    public class MillC_FEResultNodes : GH_Component
    {
        public MillC_FEResultNodes()
          : base("Node Results", "Node Results", "Node Results", "Millipede", "FESystem")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }

        public override void CreateAttributes()
        {
            Attributes = new MillC_UICapsule(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Locations", "P", "Locations", GH_ParamAccess.list);
            pManager.AddVectorParameter("Displacements", "DU", "Displacements", GH_ParamAccess.list);
            pManager.AddVectorParameter("Rotations", "R", "Rotations", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ObjectWrapper goo = new GH_ObjectWrapper();
            if (!DA.GetData(0, ref goo)) return;

            // Anything other than an RStatSystem ends the solve silently and leaves all three
            // outputs empty.
            if (!(goo.Value is RStatSystem)) return;
            RStatSystem m = goo.Value as RStatSystem;

            List<Point3d> locations = new List<Point3d>();
            List<Vector3d> displacements = new List<Vector3d>();
            List<Vector3d> rotations = new List<Vector3d>();

            // Each node's p, u and r triples are copied field by field into Rhino types. For
            // example, a node at (1, 0, 2) displaced by (0, 0, -0.01) yields Point3d(1, 0, 2) and
            // Vector3d(0, 0, -0.01) at the same index.
            foreach (StatNode n in m.Nodes) {
                locations.Add(new Point3d(n.p.x, n.p.y, n.p.z));
                displacements.Add(new Vector3d(n.u.x, n.u.y, n.u.z));
                rotations.Add(new Vector3d(n.r.x, n.r.y, n.r.z));
            }

            DA.SetDataList(0, locations);
            DA.SetDataList(1, displacements);
            DA.SetDataList(2, rotations);
        }

        /// <summary>
        /// Grasshopper uses this GUID to recognise the component in saved definitions, so it must
        /// stay unchanged.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{a96b8d1b-ee0c-4226-a389-cdcaa0fb3a10}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.resnodes;
            }
        }
    }
}
