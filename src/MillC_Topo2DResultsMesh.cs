using System;

using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using SawapanStatRhino;
using SawapanStatica;
using MillipedeShared;

using System.Windows.Forms;

namespace Millipede
{
    /// <summary>
    /// Extract 2D Mesh Results.
    /// </summary>
    public class MillC_Topo2DResultsMesh : GH_Component
    {
        /// <summary>
        /// This holds the enum's zero value until the user picks a mode or a saved file sets one.
        /// </summary>
        private StatSystem2D.MESHCOLORMODE m_colorMode;

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }

        public MillC_Topo2DResultsMesh()
            : base("2D Mesh Results", "2D Mesh Results",
            "2D Mesh Results",
            "Millipede", "Topostruct2D")
        {
        }

        public override void CreateAttributes()
        {
            Attributes = new MillC_UICapsule(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
            pManager.AddNumberParameter("Deflection", "D", "Deflection", GH_ParamAccess.item, 0.0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ObjectWrapper goo = new GH_ObjectWrapper();
            if (!DA.GetData(0, ref goo))
                return;
            if (!(goo.Value is RStatSystem2D))
                return;

            var statsys = goo.Value as RStatSystem2D;

            double deflection = 0;
            DA.GetData(1, ref deflection);

            //data
            var meshy = statsys.GetColoredMesh(deflection, ColorMode);

            DA.SetData(0, meshy);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{83ce249f-afe4-49bf-9261-5bda3a67809b}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.resultsmesh2d; }
        }

        /// <summary>
        /// Populates the drop-down menu with predefined items for display modes of 2D topology results.
        /// </summary>
        /// <param name="menu">The drop-down menu to be populated.</param>
        /// <remarks>
        /// Each item corresponds to one value of the MESHCOLORMODE enumeration.
        /// Clicking on an item sets the corresponding ColorMode property and triggers the menu_ItemClicked event handler.
        /// </remarks>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);

            // The loop assumes MESHCOLORMODE defines the values 0 to 3. Each entry's Tag carries
            // its enum value so the click handler can tell these items from the base menu items.
            for (int i = 0; i < 4; i++)
            {
                var item = menu.Items.Add(((StatSystem2D.MESHCOLORMODE)i).ToString());
                item.Tag = (StatSystem2D.MESHCOLORMODE)i;
                // The logo image marks the mode currently in use.
                if (i == (int)ColorMode)
                    item.Image = Properties.Resources.logo;
            }

            menu.ItemClicked += new ToolStripItemClickedEventHandler(menu_ItemClicked);
        }

        /// <summary>
        /// Event handler for the ItemClicked event of the drop-down menu.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">The event data.</param>
        /// <remarks>
        /// Sets the ColorMode property to the selected item's tag.
        /// </remarks>
        void menu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem == null) return;
            // Standard menu items also raise this event. Only items whose Tag is a MESHCOLORMODE
            // change the mode.
            if (!(e.ClickedItem.Tag is StatSystem2D.MESHCOLORMODE)) return;
            ColorMode = (StatSystem2D.MESHCOLORMODE)e.ClickedItem.Tag;
        }

        /// <summary>
        /// Gets or sets the mesh color mode for this component.
        /// </summary>
        public StatSystem2D.MESHCOLORMODE ColorMode
        {
            get { return m_colorMode; }
            set
            {
                // Picking the current mode again returns early, so the solution isn't recomputed
                // needlessly.
                if (m_colorMode == value)
                    return;
                m_colorMode = value;
                // Expiring with recompute set to true reruns SolveInstance, so the mesh is
                // coloured with the new mode.
                ExpireSolution(true);
            }
        }

        /// <summary>
        /// Writes the state of the component, specifically the ColorMode property, to the specified writer.
        /// </summary>
        /// <param name="writer">The writer used to serialize the component.</param>
        /// <returns>True if the component state was successfully written; otherwise, false.</returns>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // The mode is stored as an integer, so the numeric values of MESHCOLORMODE must stay
            // stable for saved files to reopen in the same mode.
            writer.SetInt32("ColorMode", (int)ColorMode);
            return base.Write(writer);
        }

        /// <summary>
        /// Reads the state of the component, specifically the ColorMode property, from the specified reader.
        /// </summary>
        /// <param name="reader">The reader used to deserialize the component.</param>
        /// <returns>True if the component state was successfully read; otherwise, false.</returns>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            int cm = 0;
            // Files without the key keep 0 and open in the enum's zero mode.
            reader.TryGetInt32("ColorMode", ref cm);
            ColorMode = (StatSystem2D.MESHCOLORMODE)cm;
            return base.Read(reader);
        }
    }
}
