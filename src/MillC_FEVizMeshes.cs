/*
 * Two Grasshopper components turn a solved finite element model (an RStatSystem) into coloured
 * meshes and curves. Each reads its inputs and fills an RLegendData with the requested range. It
 * asks the model for geometry in the current colour mode, then outputs the full value range and
 * the visible range from that legend object. The colour mode is per-component state. It is picked
 * from the context menu, stored in the document through Write/Read, and any change to it triggers
 * a recompute.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Millipede.Properties;

using Rhino.Geometry;

using Sawapansolversnet;

using MillipedeShared;

using SawapanStatica;
using SawapanStatRhino;

using GH_IO.Serialization;

namespace Millipede
{
    public class MillC_FEVizMeshes : GH_Component
    {
        /// <summary>
        /// Stored in the document as an int under "ColorMode" and offered in the context menu by
        /// enum index.
        /// </summary>
        StatSystem.MESHCOLORMODE m_colorMode = StatSystem.MESHCOLORMODE.VECTORLENGTH;

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.senary;
            }
        }
        
        /// <summary>
        /// Arguments are name, nickname, description, category and subcategory.
        /// </summary>
        public MillC_FEVizMeshes()
            : base("Mesh Visualization", "Mesh Visualization", "Mesh Visualization", "Millipede", "FESystem")
        { }

        public override void CreateAttributes()
        {
            Attributes = new MillC_UICapsule(this);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
            pManager.AddNumberParameter("Deflection", "Def", "Deflection", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Plane", "Plane", "Plane", GH_ParamAccess.item, 1);
            pManager.AddIntervalParameter("Range", "Range", "Range", GH_ParamAccess.item);
            pManager.AddBooleanParameter("ShowThickness", "ShowThickness", "ShowThickness", GH_ParamAccess.item, false);
            // Only Range is optional; when it is missing, Interval.Unset is passed on instead.
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Complete Range", "Complete Range", "This is the complete range of values", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Visible Range", "Visible Range", "This is the range of values covered by the colored spectrum", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ObjectWrapper feobjectwrapper = new GH_ObjectWrapper();

            // Without a model, or with a value that is not an RStatSystem, the method returns and
            // all outputs stay empty.
            if (!DA.GetData(0, ref feobjectwrapper))
                return;

            if (feobjectwrapper.Value as RStatSystem == null)
                return;

            RStatSystem sys = feobjectwrapper.Value as RStatSystem;
           
            double defscale = 0;
            DA.GetData(1, ref defscale);
            double singleplane = 0;
            DA.GetData(2, ref singleplane);
            Interval visiblerange = default(Interval);
            if (!DA.GetData(3, ref visiblerange))
                visiblerange = Interval.Unset;
            bool isthicknessshown = false;
            DA.GetData(4, ref isthicknessshown);

            // The legend object carries the requested range in and brings results out:
            // CompleteRange and Range are read from it after GetColoredMesh returns.
            RLegendData ld = new RLegendData();
            ld.Range = visiblerange;

            DA.SetData(0, sys.GetColoredMesh(defscale, ColorMode, singleplane, ld, isthicknessshown));
            DA.SetData(1, ld.CompleteRange);
            // Reports ld.Range as it stands after the call, which may differ from the requested
            // interval.
            DA.SetData(2, ld.Range);
        }
        
        public override Guid ComponentGuid
        {
            get { return new Guid("{6627d84e-6da0-418b-a019-10f2f11615f3}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.resultsmesh;
            }
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);

            // Adds one item for each of the enum values 0 to 8, tagged with the value itself, and
            // marks the current mode with the logo image.
            for (int i = 0; i < 9; i++)
            {
                var item = menu.Items.Add(((StatSystem.MESHCOLORMODE)i).ToString());
                item.Tag = (StatSystem.MESHCOLORMODE)i;

                if (i == (int)ColorMode)
                {
                    item.Image = Resources.logo;
                }
            }

            // The handler is attached to the whole menu, so clicks on base items reach it too; the
            // Tag check below filters them out.
            menu.ItemClicked += new ToolStripItemClickedEventHandler(menu_ItemClicked);
        }
        private void menu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem == null)
                return;

            // Skips items whose Tag is not a mesh colour mode, such as the standard component menu
            // entries.
            if (!(e.ClickedItem.Tag is StatSystem.MESHCOLORMODE))
                return;

            ColorMode = (StatSystem.MESHCOLORMODE)e.ClickedItem.Tag;
        }

        public StatSystem.MESHCOLORMODE ColorMode
        {
            get
            {
                return m_colorMode;
            }
            // The equality guard prevents a needless recompute; a real change expires the solution
            // so the mesh is rebuilt in the new mode.
            set
            {
                if (m_colorMode == value)
                    return;

                m_colorMode = value;
                ExpireSolution(true);
            }
        }

        public override bool Write(GH_IWriter writer)
        {
            // The mode is written before the base data, and Read looks it up again by the same
            // key.
            writer.SetInt32("ColorMode", (int)ColorMode);

            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            int mode =0;
            // If the key is missing, mode stays 0 and the first enum value is used. Assigning
            // through the property expires the solution whenever the value differs from the field.
            reader.TryGetInt32("ColorMode", ref mode);
            ColorMode = (StatSystem.MESHCOLORMODE)mode;

            return base.Read(reader);
        }
    }

    /// <summary>
    /// Frame counterpart of the mesh component: it draws beam results as curves and meshes, with
    /// the same colour-mode menu and persistence pattern.
    /// </summary>
    public class MillC_FEVizFrames : GH_Component
    {
        StatSystem.FRAMECOLORMODE m_colorMode = StatSystem.FRAMECOLORMODE.VECTORLENGTH;

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.senary;
            }
        }
        
        public MillC_FEVizFrames()
            : base("Frame Visualization", "Frame Visualization", "Frame Visualization", "Millipede", "FESystem")
        { }

        public override void CreateAttributes()
        {
            Attributes = new MillC_UICapsule(this);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Detailed output", "Det", "Detailed output", GH_ParamAccess.item, true);
            pManager.AddNumberParameter("Deflection", "Def", "Deflection", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Inflation", "Inf", "Inflation", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Subdivision", "Sub", "Subdivision length", GH_ParamAccess.item, 0.1);
            pManager.AddIntervalParameter("Range", "Range", "Range", GH_ParamAccess.item);
            pManager.AddBooleanParameter("OptScale", "OptScale", "if true meshes are scaled by the size optimization factor", GH_ParamAccess.item, false);
            // Index 5 is Range; every other input has a default value.
            pManager[5].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Curves", "Curves", GH_ParamAccess.list);
            pManager.AddMeshParameter("Meshes", "Meshes", "Meshes", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Complete Range", "Complete Range", "This is the complete range of values", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Visible Range", "Visible Range", "This is the range of values covered by the colored spectrum", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ObjectWrapper feobjectwrapper = new GH_ObjectWrapper();

            if (!DA.GetData(0, ref feobjectwrapper))
                return;

            if (feobjectwrapper.Value as RStatSystem == null)
                return;

            RStatSystem sys = feobjectwrapper.Value as RStatSystem;
           
            bool isdetailed = true;
            DA.GetData(1, ref isdetailed);
            double defscale =0;
            DA.GetData(2, ref defscale);
            double infscale = 0;
            DA.GetData(3, ref infscale);
            double subdivdist = 0.1;
            DA.GetData(4, ref subdivdist);
            Interval visiblerange = default(Interval);
            if (!DA.GetData(5, ref visiblerange))
                visiblerange = Interval.Unset;
            bool optscale =false;
            DA.GetData(6, ref optscale);

            RLegendData ld = new RLegendData();
            ld.Range = visiblerange;

            // The detailed path yields coloured polylines and meshes and fills the legend. The
            // simple path yields deflected axis lines and plain meshes and leaves both range
            // outputs unset.
            if (isdetailed)
            {
                List<Polyline> curves = new List<Polyline>();
                // curves is filled through the ref argument, and ld is updated in the same call.
                var ms = sys.GetBeamDetailedMeshes(ref curves, defscale, infscale, subdivdist, ColorMode, optscale, ld);
                // Normals are recomputed so the mesh displays with correct shading.
                ms.FaceNormals.ComputeFaceNormals();
                ms.Normals.ComputeNormals();
                DA.SetDataList(0, curves);
                DA.SetData(1, ms);
                DA.SetData(2, ld.CompleteRange);
                DA.SetData(3, ld.Range);
            }
            else
            {
                List<Line> curves = new List<Line>();

                sys.GetBeamDeflectedAxes(curves, defscale);
                var ms = sys.GetBeamMeshes(defscale);
                ms.FaceNormals.ComputeFaceNormals();
                ms.Normals.ComputeNormals();
                DA.SetDataList(0, curves);
                DA.SetData(1, ms);
            }
        }
        
        public override Guid ComponentGuid
        {
            get { return new Guid("{4bdc7b2e-a05c-4018-a61c-b18dd3ca2a90}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.resultsframe;
            }
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);

            // Ten frame colour modes, enum values 0 to 9, against nine for meshes.
            for (int i = 0; i < 10; i++)
            {
                var item = menu.Items.Add(((StatSystem.FRAMECOLORMODE)i).ToString());
                item.Tag = (StatSystem.FRAMECOLORMODE)i;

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

            if (!(e.ClickedItem.Tag is StatSystem.FRAMECOLORMODE))
                return;

            ColorMode = (StatSystem.FRAMECOLORMODE)e.ClickedItem.Tag;
        }

        public StatSystem.FRAMECOLORMODE ColorMode
        {
            get
            {
                return m_colorMode;
            }
            set
            {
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
            int mode =0;
            reader.TryGetInt32("ColorMode", ref mode);
            ColorMode = (StatSystem.FRAMECOLORMODE)mode;

            return base.Read(reader);
        }
    }
}
