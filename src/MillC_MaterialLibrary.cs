/*
 * Grasshopper components that supply a StatMaterial for analysis. MillC_StockMaterial holds a
 * MATERIALTYPES value that the user picks from the right-click menu. That value is saved to and
 * restored from the document, and each solve writes it onto one StatMaterial instance that goes
 * out. Its attribute class redraws the current type's name as the component text.
 * MillC_StockCustomMaterial instead builds a new custom material on each solve from four numeric
 * inputs, converting them to pascals.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.GUI;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using SawapanStatica;
using SawapanStatRhino;

namespace Millipede
{
    public class MillC_MaterialAttributes : MillipedeShared.MillC_UICapsule
    {
        public MillC_MaterialAttributes(MillC_StockMaterial _owner)
          : base(_owner)
        {
            ComponentImage = Millipede.Properties.Resources.MatIcon_01;
            FillBack = false;
        }
        protected override void DrawMe(Grasshopper.GUI.Canvas.GH_Canvas canvas, System.Drawing.Graphics graphics)
        {

            // The cast relies on the constructor taking a MillC_StockMaterial owner. The text is
            // set on every draw, so a newly chosen type appears on the next redraw.
            var owner = Owner as MillC_StockMaterial;
            ComponentText = owner.MaterialType.ToString();


            base.DrawMe(canvas, graphics);
        }
    }

    public class MillC_StockMaterial : GH_Component
    {
        /// <summary>
        /// SolveInstance copies this onto Material, so a change takes effect only after a
        /// recompute.
        /// </summary>
        public MATERIALTYPES MaterialType = MATERIALTYPES.Steel;
        /// <summary>
        /// Created once per component. Every solve outputs this same object with only MaterialType
        /// rewritten, so all consumers share one instance.
        /// </summary>
        public StatMaterial Material = new StatMaterial(MATERIALTYPES.Steel, "mm");

        public static Bitmap MatIcon;
        public MillC_StockMaterial()
          : base("Material", "Mat",
              "Material definition for FEA",
              "Millipede", "Stock")
        {

        }
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            // Adds one menu item for each enum value cast from 1 through 12, so 0 and values above
            // 12 are never offered. Each item's Tag carries its enum value for the handler.
            for (int i = 1; i < 13; i++)
            {
                var item = menu.Items.Add(((MATERIALTYPES)i).ToString());
                item.MouseDown += new System.Windows.Forms.MouseEventHandler(it_MouseDown);
                item.Tag = ((MATERIALTYPES)i);
            }
        }
        /// <summary>
        /// Runs on a mouse press over a menu item. The Tag set while building the menu supplies the
        /// type, and senders that are not ToolStripItems are ignored.
        /// </summary>
        void it_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            var item = sender as System.Windows.Forms.ToolStripItem;
            if (item == null) return;
            SetMaterial((MATERIALTYPES)item.Tag);

        }
        public void SetMaterial(MATERIALTYPES mtype)
        {


            MaterialType = mtype;

            // Passing true asks for a new solution, so SolveInstance reruns with the new type.
            ExpireSolution(true);

        }


        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetInt32("MaterialType", (int)MaterialType);
            return base.Write(writer);
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Falls back to Steel when the stored data lacks a MaterialType entry, since
            // TryGetInt32 then leaves it unchanged.
            int it = (int)MATERIALTYPES.Steel;
            reader.TryGetInt32("MaterialType", ref it);
            // Going through SetMaterial also expires the solution while the document loads.
            SetMaterial((MATERIALTYPES)it);
            return base.Read(reader);
        }
        public override void CreateAttributes()
        {
            Attributes = new MillC_MaterialAttributes(this);
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Material", "M", "Material Definition", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Material.MaterialType = MaterialType;
            DA.SetData(0, Material);
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{022b4561-2be1-41d1-8e2b-a229bbc4f304}"); }
        }

        protected override Bitmap Icon
        {
            get
            {
                return MatIcon;
            }
        }
        /// <summary>
        /// Runs once for the type. It scales the resource image into a 24x24 ARGB bitmap with
        /// bicubic interpolation, and the Icon property returns that shared bitmap.
        /// </summary>
        static MillC_StockMaterial()
        {
            MatIcon = new Bitmap(24, 24, PixelFormat.Format32bppArgb);
            using (var g = Graphics.FromImage(MatIcon))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.DrawImage(Millipede.Properties.Resources.MatIcon_01, 0, 0, 24, 24);
            }
        }
    }

    public class MillC_StockCustomMaterial : GH_Component
    {
        public MillC_StockCustomMaterial()
          : base("Isotropic Material", "Mat",
              "Custom Material definition for FEA",
              "Millipede", "Stock")
        {
        }

        public override void CreateAttributes()
        {
            MillipedeShared.MillC_UICapsule uiX = new MillipedeShared.MillC_UICapsule(this);
            uiX.FillBack = false;
            Attributes = uiX;
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Modulus of Elasticity", "E", "Modulus of Elasticity in GPa [giga Pascal]", GH_ParamAccess.item, 210);
            pManager.AddNumberParameter("Poisson Ratio", "ν", "Poisson Ratio", GH_ParamAccess.item, 0.29);
            pManager.AddNumberParameter("Density", "ρ", "Density in kg/m³", GH_ParamAccess.item, 7800.0);
            pManager.AddNumberParameter("Yield Strength", "Y", "Yield Strength MPa [mega Pascal]", GH_ParamAccess.item, 250.0);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Material", "M", "Material Definition", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            StatMaterial m = new StatMaterial(MATERIALTYPES.Custom, "custom mat");
            double em = 210, poisson = 0.29, density = 7800, yieldstrength = 250;
            // GetData results are ignored. The locals start at the same values as the input
            // defaults.
            DA.GetData(0, ref em);
            DA.GetData(1, ref poisson);
            DA.GetData(2, ref density);
            DA.GetData(3, ref yieldstrength);

            // Inputs arrive in GPa and MPa and are stored in pascals. For example, the default 210
            // GPa becomes 2.1e11 Pa, and 250 MPa becomes 2.5e8 Pa.
            m.Em = em * 1e9;
            m.Poisson = poisson;
            m.Density = density;
            m.YieldStress = yieldstrength * 1e6;
            // Shear modulus from the isotropic relation G = E / (2(1 + ν)). With the defaults,
            // 1.05e11 / 1.29 ≈ 8.14e10 Pa.
            m.Gm = 0.5 * m.Em / (1 + m.Poisson);

            DA.SetData(0, m);
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{6ffbe9bb-8351-4d7c-9788-32b89fceaf18}"); }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Millipede.Properties.Resources.feamat;
            }
        }
    }
}
