/*
 * Extracts an iso-surface mesh at a chosen contour value from a 3D topology result (an
 * RStatSystem3D). An optional deflection scale is applied, and the colour mode is chosen from the
 * context menu and stored with the document. In the default mode the mesh is also welded and given
 * normals before output.
 */
using System;

using Rhino.Geometry;
using System.Windows.Forms;

using GH_IO.Serialization;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Millipede.Properties;

using Sawapansolversnet;

using MillipedeShared;

using SawapanStatica;
using SawapanStatRhino;

namespace Millipede
{
    public class MillC_Topo3DResultsIsoMesh : GH_Component
    {
        /// <summary>
        /// Default mode, and also the only mode in which SolveInstance welds the mesh and computes
        /// normals.
        /// </summary>
        StatSystem3D.MESHCOLORMODE m_colorMode = StatSystem3D.MESHCOLORMODE.NORMTOBOUNDINGBOXDIAG;

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.senary;
            }
        }
        
        public MillC_Topo3DResultsIsoMesh()
            : base("3D Iso Mesh", "3D Iso Mesh", "3D Iso Mesh", "Millipede", "Topostruct3D")
        { }

        public override void CreateAttributes()
        {
            Attributes = new MillC_UICapsule(this);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
            pManager.AddNumberParameter("Deflection", "D", "Deflection", GH_ParamAccess.item, 0);
            // Default contour of 0.5; SolveInstance starts from the same value.
            pManager.AddNumberParameter("Iso Contour Value", "Iso", "Iso Contour Value", GH_ParamAccess.item, 0.5);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.item);
            
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ObjectWrapper feobjectwrapper = new GH_ObjectWrapper();

            if (!DA.GetData(0, ref feobjectwrapper))
                return;

            // Only a 3D system is accepted; any other model leaves the output empty.
            if (feobjectwrapper.Value as RStatSystem3D == null)
                return;

            RStatSystem3D sys = feobjectwrapper.Value as RStatSystem3D;

            double defscale = 0;
            double isoContour = 0.5;

            DA.GetData(1, ref defscale);
            DA.GetData(2, ref isoContour);
            
            Mesh m = null;

            // Uses the contour value, deflection scale and current mode. The mesh returned here is
            // used directly, without a null check.
            m = sys.GetColorContour(isoContour, defscale, ColorMode);
            

            if (ColorMode == StatSystem3D.MESHCOLORMODE.NORMTOBOUNDINGBOXDIAG)
            {
                // Merges coincident vertices, ignoring differences in normals and other per-vertex
                // data, so the normals computed next are smoothed across shared vertices.
                m.Vertices.CombineIdentical(true, true);
                m.FaceNormals.ComputeFaceNormals();
                m.Normals.ComputeNormals();
            }
            DA.SetData(0, m);

        }
        
        public override Guid ComponentGuid
        {
            get { return new Guid("{9aaaf1f4-28b2-4fb5-93e2-f0a4bf3895ab}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.isomesh;
            }
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);

            // Five menu entries, one for each enum value 0 to 4, with the active mode marked by
            // the logo.
            for (int i = 0; i < 5; i++)
            {
                var item = menu.Items.Add(((StatSystem3D.MESHCOLORMODE)i).ToString());
                item.Tag = (StatSystem3D.MESHCOLORMODE)i;

                if (i == (int)ColorMode)
                {
                    item.Image = Resources.logo;
                }
            }

            menu.ItemClicked += new ToolStripItemClickedEventHandler(menu_ItemClicked);
        }
        private void menu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem == null)
                return;

            if (!(e.ClickedItem.Tag is StatSystem3D.MESHCOLORMODE))
                return;

            ColorMode = (StatSystem3D.MESHCOLORMODE)e.ClickedItem.Tag;
        }

        public StatSystem3D.MESHCOLORMODE ColorMode
        {
            get
            {
                return m_colorMode;
            }
            set
            {
                // A new mode triggers a recompute; reselecting the current one does nothing.
                if (m_colorMode == value)
                    return;

                m_colorMode = value;
                ExpireSolution(true);
            }
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetInt32("ColorMode", (int)ColorMode);
            
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            int mode=0;
            // A missing key leaves mode at 0, the first enum value.
            reader.TryGetInt32("ColorMode", ref mode);
            ColorMode = (StatSystem3D.MESHCOLORMODE)mode;

            return base.Read(reader);
        }
    }
}
