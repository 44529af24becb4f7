/*
 * Outputs a colored, optionally deflected mesh from an RStatSystem3D, colored by the mode in
 * m_colorMode. The mode is picked from the component's context menu, and the ColorMode setter
 * expires the solution on any change so the mesh is rebuilt. The mode is also saved with the
 * definition under the key "ColorMode" and restored on load.
 */
using System;

using SawapanStatica;
using SawapanStatRhino;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using MillipedeShared;

namespace Millipede
{
  public class MillC_Topo3DResultsMesh : GH_Component
  {
      /// <summary>
      /// New instances start in VONMISESSTRESS mode; loading a file without a stored mode gives
      /// enum value 1 instead (see Read).
      /// </summary>
      StatSystem3D.MESHCOLORMODE m_colorMode = StatSystem3D.MESHCOLORMODE.VONMISESSTRESS;

      public MillC_Topo3DResultsMesh()
          : base("3D Mesh Results", "3D Mesh Results", "3D Mesh Results", "Millipede", "Topostruct3D")
      {
      }

      public override GH_Exposure Exposure
      {
          get
          {
              return GH_Exposure.senary;
          }
      }


      public override void CreateAttributes()
      {
          MillC_UICapsule mattr = new MillC_UICapsule(this);
          Attributes = mattr;
      }

      protected override void RegisterInputParams(GH_InputParamManager pManager)
      {
          pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
          pManager.AddNumberParameter("Deflection", "D", "Deflection", GH_ParamAccess.item, 0);
      }

      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
          pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.item);
      }


      protected override void SolveInstance(IGH_DataAccess DA)
      {
          GH_ObjectWrapper goo = new GH_ObjectWrapper();
          if (!DA.GetData<GH_ObjectWrapper>(0, ref goo)) return;
          if (!(goo.Value is RStatSystem3D)) return;
          RStatSystem3D stSys = goo.Value as RStatSystem3D;
          double sclFac = 0;
          DA.GetData<double>(1, ref sclFac);

          // The deflection input defaults to 0, and that value is passed as the scale factor along
          // with the current color mode.
          Rhino.Geometry.Mesh shellQuadMesh = stSys.GetColoredMesh(sclFac, this.ColorMode); 

          DA.SetData(0, shellQuadMesh);
          
          
      }

    public override Guid ComponentGuid
    {
        get { return new Guid("{9bd71304-7f82-4cfc-ae3d-70dd1fa1e712}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
        get
        {
            return Millipede.Properties.Resources.topo3dmeshout;
        }
    }

      protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
      {
          base.AppendAdditionalComponentMenuItems(menu);
          // One item is built for each enum value 0 to 4, so the menu offers only the first five
          // MESHCOLORMODE values. Each item's Tag holds its enum value for the click handler, and
          // the current mode is marked with the logo image.
          for (int i = 0; i < 5 ; i++)
          {
              System.Windows.Forms.ToolStripItem mi = menu.Items.Add(((StatSystem3D.MESHCOLORMODE)i).ToString());
              mi.Tag = (StatSystem3D.MESHCOLORMODE)i;

              if (i == (int)this.ColorMode)
              {
                  mi.Image = Millipede.Properties.Resources.logo;
              }
          }
          // The handler is attached to this menu instance each time the menu is built, so it also
          // receives clicks on items added by the base class.
          menu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(menu_ItemClicked);
      }

      private void menu_ItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
      {
          
          if (e.ClickedItem == null) return;
          // Base-class items carry no MESHCOLORMODE tag, so clicks on them are ignored here.
          if (!(e.ClickedItem.Tag is StatSystem3D.MESHCOLORMODE)) return;
          ColorMode = (StatSystem3D.MESHCOLORMODE)e.ClickedItem.Tag;
          
      }


      public StatSystem3D.MESHCOLORMODE ColorMode { 
          get 
          { 
              return m_colorMode; 
          } 
          set
          {
              // Re-selecting the current mode returns early, so no recompute is triggered; a new
              // mode calls ExpireSolution(true), which schedules a fresh solve.
              if (m_colorMode == value) return;
              m_colorMode = value;
              ExpireSolution(true);
          }
      
      }

      public override bool Write(GH_IO.Serialization.GH_IWriter writer)
      {
          // The mode is stored as its integer value before the base class writes its own data.
          writer.SetInt32("ColorMode", (int)ColorMode);
          return base.Write(writer);
      }

      public override bool Read(GH_IO.Serialization.GH_IReader reader)
      {
          // If the key is absent, TryGetInt32 leaves cl at 1, so older files load with enum value
          // 1; assigning through the property expires the solution when the mode differs.
          int cl = 1;
          reader.TryGetInt32("ColorMode", ref cl);
          ColorMode = (StatSystem3D.MESHCOLORMODE)cl;
          return base.Read(reader);
      }


  }
}
