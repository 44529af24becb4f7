/*
 * Defines a beam cross-section for finite-element analysis, with inputs that change with the
 * chosen section shape. The shape is held in CrossSectionType. Picking a shape from the context
 * menu, or reading one from a file, goes through SetCSection. SetCSection removes every input
 * except the material, rebuilds the shape's inputs through GenerateSectionParams and re-solves.
 * SolveInstance reads the inputs by position, in the order GenerateSectionParams registered them,
 * and outputs an RStatCrossSection built from the material and the absolute values of the
 * dimensions. Write saves the shape as an integer and Read restores it.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

using System.Drawing;
using System.Windows.Forms;

namespace Millipede
{
    public class MillC_StockCrossSection : GH_Component
    {
        /// <summary>
        /// Current shape; the CircHollow default means a new component starts with material, inner
        /// radius and thickness inputs.
        /// </summary>
        public SawapanStatica.CROSSSECTIONS CrossSectionType=SawapanStatica.CROSSSECTIONS.CircHollow; 

        public MillC_StockCrossSection()
            : base("Cross Section", "Csection", "Cross Section definition for FEA", "Millipede", "Stock")
        {
        }


        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            // One item per entry of Sicon, with index i cast to the enum, so enum value i must
            // match icon i in both Sicon and Sicon16, and Sicon16 must be at least as long. Tag
            // carries the enum value to the handler.
            for (int i = 0; i < MillC_CrossSectionAttributes.Sicon.Length; ++i)
            {
                ToolStripItem item = menu.Items.Add(((SawapanStatica.CROSSSECTIONS)i).ToString(), MillC_CrossSectionAttributes.Sicon16[i]);
                item.MouseDown += new MouseEventHandler(it_MouseDown);
                item.Tag = (SawapanStatica.CROSSSECTIONS)i;
            }
           
        }
        /// <summary>
        /// Any mouse button on an item selects its shape; a sender that is not a ToolStripItem is
        /// ignored.
        /// </summary>
        void it_MouseDown(object sender, MouseEventArgs e)
        {
            ToolStripItem tsi = sender as ToolStripItem;
            if (tsi == null) return;
            SetCSection((SawapanStatica.CROSSSECTIONS)tsi.Tag);
           
        }

        void SetCSection(SawapanStatica.CROSSSECTIONS tp)
        {
            // Reselecting the current shape is a no-op, so its inputs and their wires are left
            // untouched.
            if(tp == CrossSectionType) return;
            CrossSectionType = tp;
            // The sync object is captured before the input list changes and applied after the new
            // inputs exist, so Grasshopper can reconcile the old and new layouts.
            GH_ComponentParamServer.IGH_SyncObject sync = Params.EmitSyncObject();
            var all_params = new List<IGH_Param>();
            // Inputs are copied into a separate list first because unregistering modifies
            // Params.Input during the loop.
            all_params.AddRange(Params.Input);
            foreach (IGH_Param param in all_params)
            {
                // The input with nickname "mat" is kept and stays at index 0; every other input is
                // detached from its sources and removed.
                if (param.NickName != "mat")
                {
                    param.IsolateObject();
                    Params.UnregisterInputParameter(param);
                }

            }
            GenerateSectionParams();
            this.Params.Sync(sync);
            // The attributes are refreshed because the input layout changed, and
            // ExpireSolution(true) recomputes with the new inputs.
            OnAttributesChanged();
            ExpireSolution(true);
        }

        public override void CreateAttributes()
        {
            m_attributes = new MillC_CrossSectionAttributes(this);
        }

        /// <summary>
        /// Only configures the parameter, without registering it or giving it a default, and
        /// returns it so it can be passed straight to RegisterInputParam.
        /// </summary>
        protected IGH_Param SetParamDesc(IGH_Param p, string _name, string _nickname, string _desc, GH_ParamAccess access)
        {
            p.Name = _name;
            p.NickName = _nickname;
            p.Description = _desc;
            p.Access = access;
            return p;
        }
        /// <summary>
        /// Creates an item-access number input that holds _default as persistent data, used when
        /// nothing is connected, and registers it at once.
        /// </summary>
        protected IGH_Param NewNumberParam(string _name, string _nickname, string _desc, double _default)
        {
            var p = new Grasshopper.Kernel.Parameters.Param_Number();
            p.Name = _name;
            p.NickName = _nickname;
            p.Description = _desc;
            p.Access = GH_ParamAccess.item;
            p.SetPersistentData(new Grasshopper.Kernel.Types.GH_Number(_default));
            Params.RegisterInputParam(p);
            return p;
        }
        protected void GenerateSectionParams()
        {
            // The material input is added only when there are no inputs, i.e. on the first build;
            // on later rebuilds SetCSection has kept it, so it is never added twice.
            if (Params.Input.Count == 0)     //Stat object
                Params.RegisterInputParam(SetParamDesc(new Grasshopper.Kernel.Parameters.Param_GenericObject(), "Material", "mat", "Material definition", GH_ParamAccess.item));
     
                
            switch (CrossSectionType)
            {
                // Generic inputs carry no persistent default, so each must be supplied or
                // SolveInstance stops without output.
                case  SawapanStatica.CROSSSECTIONS.Generic:
                    Params.RegisterInputParam(SetParamDesc(new Grasshopper.Kernel.Parameters.Param_Number(), "Area", "A", "Area of cross section", GH_ParamAccess.item));
                    Params.RegisterInputParam(SetParamDesc(new Grasshopper.Kernel.Parameters.Param_Number(), "Iyy", "Iyy", "Area moment of Inertia YY", GH_ParamAccess.item));
                    Params.RegisterInputParam(SetParamDesc(new Grasshopper.Kernel.Parameters.Param_Number(), "Izz", "Izz", "Area moment of Inertia ZZ", GH_ParamAccess.item));
                    Params.RegisterInputParam(SetParamDesc(new Grasshopper.Kernel.Parameters.Param_Number(), "Jxx", "Jxx", "Torsional constant", GH_ParamAccess.item));
                   break;
                case  SawapanStatica.CROSSSECTIONS.CircHollow:
                    NewNumberParam("Inner Radius", "R", "Inner Radius", 0.09);
                    NewNumberParam("Thickness", "T", "Thickness", 0.01);
                    break;
                case SawapanStatica.CROSSSECTIONS.CircSolid:
                    NewNumberParam("Radius", "R", "Radius", 0.1);
                    break;
                case SawapanStatica.CROSSSECTIONS.I:
                    NewNumberParam("Width", "A", "Width", 0.1);
                    NewNumberParam("Height", "B", "Height", 0.2);
                    NewNumberParam("T1", "T1", "T1", 0.01);
                    NewNumberParam("T2", "T2", "T2", 0.005);
                    break;
                case SawapanStatica.CROSSSECTIONS.RectangleHollow:
                    NewNumberParam("Width", "A", "Width", 0.08);
                    NewNumberParam("Height", "B", "Height", 0.15);
                    NewNumberParam("Thickness", "T", "Thickness", 0.01);
                    break;
                case SawapanStatica.CROSSSECTIONS.RectangleSolid:
                    NewNumberParam("Width", "A", "Width", 0.08);
                    NewNumberParam("Height", "B", "Height", 0.15);
                    break;
                case SawapanStatica.CROSSSECTIONS.SqrHollow:
                    NewNumberParam("Side", "A", "Side Length", 0.1);
                    NewNumberParam("Thickness", "T", "Thickness", 0.01);
                    break;
                case SawapanStatica.CROSSSECTIONS.SquareSolid:
                    NewNumberParam("Side", "A", "Side Length", 0.1);
                    break;
       
            }
        }
        /// <summary>
        /// pManager is not used; inputs are built for the current CrossSectionType.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            GenerateSectionParams();
            
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Cross Section", "C", "Cross Section Definition", GH_ParamAccess.item);
        }

        /// <summary>
        /// Stores the shape as its integer enum value under "CrossSectionType"; base.Write stores
        /// everything else.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
             writer.SetInt32("CrossSectionType", (int)CrossSectionType);
             return base.Write(writer);
            
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Files without the key fall back to CircHollow, and the inputs are rebuilt for the
            // saved shape before base.Read restores the saved parameter data.
            int _rt=(int)SawapanStatica.CROSSSECTIONS.CircHollow;
            reader.TryGetInt32("CrossSectionType", ref _rt);
            SetCSection((SawapanStatica.CROSSSECTIONS)_rt);
           
           
            return base.Read(reader);
           
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The material arrives wrapped as a generic object; anything other than a StatMaterial
            // ends the solve with no output.
            var in_mat = new Grasshopper.Kernel.Types.GH_ObjectWrapper();
            if (!DA.GetData(0, ref in_mat)) return;
            if (!(in_mat.Value is SawapanStatica.StatMaterial)) return;
            SawapanStatRhino.RStatCrossSection csec = null;
            switch (CrossSectionType)
            {
                case SawapanStatica.CROSSSECTIONS.Generic:
                   // These starting values are overwritten by each successful GetData; any failed
                   // read returns without output.
                   double carea = 0.004, cIyy = 0.0002, cIzz = 0.0002, cJxx = 0.0015;
                   if (!DA.GetData(1, ref carea)) return;
                   if (!DA.GetData(2, ref cIyy)) return;
                   if (!DA.GetData(3, ref cIzz)) return;
                   if (!DA.GetData(4, ref cJxx)) return;
                   csec = new SawapanStatRhino.RStatCrossSection("s1", in_mat.Value as SawapanStatica.StatMaterial);
                   csec.Generic(carea, cIyy, cIzz, cJxx);
                  break;
                case  SawapanStatica.CROSSSECTIONS.CircHollow:
                   double r = 0.09;
                   double t = 0.01;
                   if (!DA.GetData(1, ref r)) return;
                   if (!DA.GetData(2, ref t)) return;
                   csec = new SawapanStatRhino.RStatCrossSection("s1", in_mat.Value as SawapanStatica.StatMaterial);
                   // The outer radius is inner radius plus thickness, so R=0.09 and T=0.01 give
                   // radii 0.09 and 0.10; the 7 is passed as is.
                   csec.CircHollow(Math.Abs(r), Math.Abs(r)+Math.Abs(t), 7);

                   break;
                case SawapanStatica.CROSSSECTIONS.CircSolid:
                   r = 0.1;
                   if (!DA.GetData(1, ref r)) return;
                   csec = new SawapanStatRhino.RStatCrossSection("s1", in_mat.Value as SawapanStatica.StatMaterial);
                   csec.CircSolid(Math.Abs(r), 7);
                   break;
                case SawapanStatica.CROSSSECTIONS.I:
                    double rw = 0.09;
                    double rh = 0.09;  double rt1=0.09; double rt2=0.09;
                    if (!DA.GetData(1, ref rw)) return;
                    if (!DA.GetData(2, ref rh)) return;
                    if (!DA.GetData(3, ref rt1)) return;
                    if (!DA.GetData(4, ref rt2)) return;
                    csec = new SawapanStatRhino.RStatCrossSection("s1", in_mat.Value as SawapanStatica.StatMaterial);
                    // Height is passed before width, the reverse of the input order, where width A
                    // is index 1 and height B is index 2.
                    csec.Ibeam(Math.Abs(rh),Math.Abs(rw),Math.Abs(rt1),Math.Abs(rt2));
                    break;
                case SawapanStatica.CROSSSECTIONS.RectangleHollow:
                    // rw, rh and rt are declared in earlier cases; all cases of a C# switch share
                    // one scope, so they are only reassigned here.
                    rw = 0.09;
                    rh = 0.09;
                    double rt = 0.09;
                    if (!DA.GetData(1, ref rw)) return;
                    if (!DA.GetData(2, ref rh)) return;
                    if (!DA.GetData(3, ref rt)) return;
              
                    csec = new SawapanStatRhino.RStatCrossSection("s1", in_mat.Value as SawapanStatica.StatMaterial);
                    csec.RectangleHollow(Math.Abs(rw), Math.Abs(rh), Math.Abs(rt));

                    break;
                case SawapanStatica.CROSSSECTIONS.RectangleSolid:
                    rw = 0.09;
                    rh = 0.09;
                    if (!DA.GetData(1, ref rw)) return;
                    if (!DA.GetData(2, ref rh)) return;
                    csec = new SawapanStatRhino.RStatCrossSection("s1", in_mat.Value as SawapanStatica.StatMaterial);
                    csec.RectangleSolid(Math.Abs(rw), Math.Abs(rh));

                    break;
                case SawapanStatica.CROSSSECTIONS.SqrHollow:
                    rw = 0.09;
                    rt = 0.09;
                    if (!DA.GetData(1, ref rw)) return;
                    if (!DA.GetData(2, ref rt)) return;
                    csec = new SawapanStatRhino.RStatCrossSection("s1", in_mat.Value as SawapanStatica.StatMaterial);
                    csec.SqrHollow(Math.Abs(rw), Math.Abs(rt));

                    break;
                case SawapanStatica.CROSSSECTIONS.SquareSolid:
                    rw = 0.09;
                    if (!DA.GetData(1, ref rw)) return;
                    csec = new SawapanStatRhino.RStatCrossSection("s1", in_mat.Value as SawapanStatica.StatMaterial);
                    csec.SqrSolid(Math.Abs(rw));

                    break;
                    
            }
            // csec stays null only when CrossSectionType matches no case, and then no output is
            // set.
            if(csec!=null)
             DA.SetData(0, csec);
            
        }


        public override Guid ComponentGuid
        {
            get { return new Guid("{2F1CC7D0-D649-43ba-9BF3-BD3C1056E966}"); }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.secibeam;
            }
        }
    }
}
