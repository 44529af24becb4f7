/*
 * Grasshopper component that turns a structural system's connectivity into index trees. One tree
 * has a branch per beam holding its two node indices; the other has a branch per shell quad
 * holding its four node indices. It first renumbers the nodes by their position in the Nodes
 * collection and writes that number into each node's id field, so the indices in both trees follow
 * that order. Because the ids are written into the shared system object, the renumbering stays on
 * the nodes after the solve.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using System.Windows.Forms;

using SawapanStatRhino;
using SawapanStatica;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;

namespace Millipede
{
    public class MillC_FEGraph : GH_Component
    {
        public MillC_FEGraph()
            : base(
            "Graph structure",
            "Graph structure",
            "Connectivity Graph of structural elements",
            "Millipede", "FESystem")
        {
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.quinary;

            }
        }
        public override void CreateAttributes()
        {

            MillipedeShared.MillC_UICapsule attr = new MillipedeShared.MillC_UICapsule(this);
            this.Attributes = attr;

        }


        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Beams", "Beams", "Beams", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("Quads", "Quads", "Quads", GH_ParamAccess.tree);

            
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ObjectWrapper goo = new GH_ObjectWrapper();
            if (!DA.GetData(0, ref goo)) { return; }
            if (!(goo.Value is RStatSystem)) { return; }

            RStatSystem sys = goo.Value as RStatSystem;


            // Node ids are overwritten in place, counting from 0 in enumeration order; with three
            // nodes they become 0, 1 and 2, and any earlier ids are lost.
            int id = 0;
            foreach(StatNode sn in sys.Nodes)
            {
                sn.id = id ++;
            }

            GH_Structure<GH_Integer> btree = new GH_Structure<GH_Integer>();
            GH_Structure<GH_Integer> qtree = new GH_Structure<GH_Integer>();
            id = 0;
            // A beam or quad node that is not in sys.Nodes keeps whatever id it had before, so its
            // index in the tree comes from that old value.
            foreach(StatBeam beam in sys.Beams)
            {
                // Branch path {id} equals the beam's position in sys.Beams; for example, the beam
                // at index 2 gets branch {2} holding [Node0.id, Node1.id].
                List<GH_Integer> branch = btree.EnsurePath(id );
                branch.Add(new GH_Integer(beam.Node0.id));
                branch.Add(new GH_Integer(beam.Node1.id));
                id++;
            }
            // Quads are numbered from 0 again in their own tree, independent of the beam count.
            id = 0;
            foreach (StatShellQuad quad in sys.Quads)
            {
                // Branch {k} holds the ids of the quad's four corner nodes in Node[0] to Node[3]
                // order.
                List<GH_Integer> branch = qtree.EnsurePath(id);
                branch.Add(new GH_Integer(quad.Node[0].id));
                branch.Add(new GH_Integer(quad.Node[1].id));
                branch.Add(new GH_Integer(quad.Node[2].id));
                branch.Add(new GH_Integer(quad.Node[3].id));
                id++;
            }
            DA.SetDataTree(0, btree);
            DA.SetDataTree(1, qtree);
        }
        #region I/O settings
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{99d715fa-6c1d-4ccb-9804-cf394d75d3ec}");
            }
        }
        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.graph;
            }
        }
        #endregion
    }
}
