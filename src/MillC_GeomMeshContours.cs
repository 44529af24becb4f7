/*
 * Draws iso-lines of a per-vertex scalar field on a mesh. The values are written into each
 * vertex's U texture coordinate after the quads are triangulated. For each iso value,
 * RStatUtils.GetMeshContour0 then returns line segments, which are collected into a data tree with
 * one branch per iso value. The solve exits with no output if any input is missing or if the
 * number of values differs from the number of vertices.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SawapanStatRhino;

using MillipedeShared;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;


namespace Millipede
{
  public class MillC_GeomMeshContours : GH_Component
  {

      public MillC_GeomMeshContours()
          : base("Mesh Contour field", "Mesh Contours", "Mesh Contour field", "Millipede", "Geometry")
      {
      }

      public override void CreateAttributes()
      {
          
          Attributes = new MillC_UICapsule(this);

      }


     private void Menu_ItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
     {
     }

   
      protected override void RegisterInputParams(GH_InputParamManager pManager)
      {
          pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.item );
          pManager.AddNumberParameter("Values", "Values", "Values [same number as vertices in the mesh]", GH_ParamAccess.list );
          pManager.AddNumberParameter("Iso Values", "Iso", "Iso Values", GH_ParamAccess.list  );
      }

      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
          pManager.Register_LineParam("Contours", "Contours", "Contours");
          
      }

      protected override void SolveInstance(IGH_DataAccess DA)
      {
          Rhino.Geometry.Mesh m = new Rhino.Geometry.Mesh();
          List<double> vals = new List<double>();
          List<double> isovals = new List<double>();

          if (!DA.GetData<Rhino.Geometry.Mesh>(0, ref m)) return;
          if (!DA.GetDataList<double>(1, vals)) return;
          // One value per vertex is required, e.g. a mesh with 100 vertices needs exactly 100
          // values.
          if (vals.Count != m.Vertices.Count) return;
          if (!DA.GetDataList<double>(2, isovals)) return;

          // Triangulating only splits faces and reuses the existing vertices, so vals[i] still
          // belongs to vertex i.
          m.Faces.ConvertQuadsToTriangles();
          
          for (int i = 0; i < m.Vertices.Count; i++)
          {
              // The scalar goes into the U coordinate and V is fixed at 0, which carries the field
              // into the contour routine through the mesh itself.
              m.TextureCoordinates.SetTextureCoordinate(i, vals[i], 0);
          }

          GH_Structure<GH_Line> lines = new GH_Structure<GH_Line>();
          List<Rhino.Geometry.Line> contours = new List<Rhino.Geometry.Line>();

          for (int k = 0; k < isovals.Count; k++)
          {
              // EnsurePath(k) creates branch {k} even when no segments follow, so branch numbers
              // always line up with iso-value positions.
              List<GH_Line> lstLns = lines.EnsurePath(k);
              // The segment list is shared across iterations and filled through ref, so it is
              // cleared first to keep each branch to its own iso value.
              contours.Clear();
              SawapanStatRhino.RStatUtils. GetMeshContour0(m, isovals[k], ref contours);

              for (int j = 0; j < contours.Count; j++)
              {
                  lstLns.Add(new GH_Line(contours[j]));
              }
          }



          DA.SetDataTree(0, lines);

      }


    public override Guid ComponentGuid
    {
        get { return new Guid("{48234bd8-02f8-49e8-979b-43285bcbbed9}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
        get
        {
            return Millipede.Properties.Resources.mcontours2;
        }
    }
  }
}
