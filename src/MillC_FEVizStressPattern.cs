/*
 * Turns the shell quads of an RStatSystem into input for the reparametrization base class. Each
 * quad is split into two triangles, a half-edge mesh is built over the node points, and the quad's
 * stress tensor (or its moment tensor) is transformed into the coordinate system of each of its
 * two triangle faces. Each vertex then interpolates a tensor from its faces. The normalized first
 * K vector of that tensor becomes the vertex's color vector, and the vertex point is offset along
 * its normal by the layer position before everything is handed to RepSolveInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SawapanStatica;
using SawapanStatRhino;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

using Rhino;
using Rhino.Geometry;

using MillipedeShared;

namespace Millipede
{
  public class MillC_FEVizStressPattern : ReparamTypeComponent
  {
      public MillC_FEVizStressPattern()
          : base("Stress Pattern", "Stress Pattern", "Stress Pattern", "Millipede", "FESystem")
      {
      }

      public override GH_Exposure Exposure
      {
          get
          {
              return GH_Exposure.senary;
          }
      }

      protected override void RegisterInputParams(GH_InputParamManager pManager)
      {
          pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
          // The base class registers its own inputs between the model and the layer input, so
          // layer, thickness and bending are read at offsets from BaseInputIndex2 rather than at
          // fixed indices.
          RepRegisterInputParams(pManager);
          pManager.AddNumberParameter("Layer", "Layer", "Layer from -1 to +1", GH_ParamAccess.item, 1);
          pManager.AddNumberParameter("Thickness", "Thickness", "Thickness", GH_ParamAccess.item, 0);
          pManager.AddBooleanParameter("Bending", "Bending", "Use Bending Moments", GH_ParamAccess.item, false);

          
      }

      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
         RepRegisterOutputParams(pManager);
      }


      protected override void SolveInstance(IGH_DataAccess DA)
      {
          GH_ObjectWrapper goo = new GH_ObjectWrapper();
          if (!DA.GetData<GH_ObjectWrapper>(0, ref goo)) return;
          if (!(goo.Value is RStatSystem)) return;

          RStatSystem stSys = goo.Value as RStatSystem;
          double layerVal = 1;
          double thickness = 0;
          bool bending = false;

          if (!DA.GetData(BaseInputIndex2, ref layerVal)) return;
          if (!DA.GetData(BaseInputIndex2 + 1, ref thickness)) return;
          if (!DA.GetData(BaseInputIndex2 + 2, ref bending)) return;

          // compute stresstensors or averaged moments at nodes
          List<C_vector> meshpts = new List<C_vector>();
          // The capacity is 6 indices per quad: two triangles of three vertex indices each.
          List<int> meshfaces = new List<int>(6 * stSys.Quads.Count);
          List<C_vector> colors = new List<C_vector>();
          List<C_Mesh<RVertex, RFacet, RHalfEdge, REdge, object>.TensorEigenSystem> tens = new List<C_Mesh<RVertex, RFacet, RHalfEdge, REdge, object>.TensorEigenSystem>();
          
          MeshObj mo = new MeshObj();

          // Points are added in the order of Nodes, while the faces below refer to node.id, so the
          // ids must equal positions in Nodes for the faces to index the right points.
          foreach (StatNode node in stSys.Nodes)
          {
              meshpts.Add(node.p);
              C_Mesh<RVertex, RFacet, RHalfEdge, REdge, object>.TensorEigenSystem tns = new C_Mesh<RVertex, RFacet, RHalfEdge, REdge, object>.TensorEigenSystem();
              tns.Zero();
              tens.Add(tns);
              node.TempCount = 0;
          }

          foreach (StatShellQuad quad in stSys.Quads)
          {
              // Quad corners 0-1-2-3 are split along the 0–2 diagonal into triangles (0,1,2) and
              // (0,2,3).
              meshfaces.Add(quad.Node[0].id);
              meshfaces.Add(quad.Node[1].id);
              meshfaces.Add(quad.Node[2].id);

              meshfaces.Add(quad.Node[0].id);
              meshfaces.Add(quad.Node[2].id);
              meshfaces.Add(quad.Node[3].id);
          }


         mo.CreateHalfEdgeDS(meshpts, meshfaces);

          int quadNr = 0;
          TensorSym ts1 = new TensorSym();
          EigenSystem2D ees = new EigenSystem2D();

          // interpolate averaged moments / stresses to mesh vertex points
          foreach (StatShellQuad quad in stSys.Quads)
          {
              if (bending)
              {
                  // With bending on, the quad's moment tensor is used and layerVal plays no part
                  // here; otherwise the stress tensor is computed at the layer position layerVal.
                  ts1 = quad.Moment;
              }
              else
              {
                  quad.GetStressTensor(ref ts1, layerVal, ref ees);
              }


              for (int i = 0; i < 2; i++)
              {
                  // Face index 2*quadNr+i assumes CreateHalfEdgeDS keeps the faces in input order,
                  // so quad 3 maps to faces 6 and 7.
                  int c = quadNr * 2 + i;
                  TensorSym targetTS = mo.Faces[c].Tensor;
                  // The tensor is re-expressed from the quad's Csys in the face's coordinate
                  // system, and the result is written through targetTS, which was taken from the
                  // face's Tensor.
                  ts1.ChangeBasis(quad.Csys, mo.Faces[c].CoordSystem, ref targetTS);
              }
              quadNr++;
          }



          // Create the color values


          for (quadNr = 0; quadNr < mo.Vertices.Count; quadNr++)
          {
              // quadNr is reused here as a vertex index, and each vertex i lines up with
              // meshpts[i] because the mesh was built from those same points.
              mo.Vertices[quadNr].InterpolateTensor();
              mo.Vertices[quadNr].Tensor.K[0].Normalize();
              colors.Add(mo.Vertices[quadNr].Tensor.K[0]);
              // The offset is thickness*layerVal/2 along the vertex normal: thickness 0.2 with
              // layer 1 moves a point 0.1, layer -1 moves it -0.1, and layer 0 leaves it on the
              // mid-surface.
              meshpts[quadNr] += mo.Vertices[quadNr].Normal * (thickness * layerVal * 0.5);
          }

          RepSolveInstance(DA, meshpts, meshfaces, colors);

      }
     

    public override Guid ComponentGuid
    {
        get { return new Guid("{9474c609-b462-4916-8faa-6d55fdf90089}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
        get
        {
            return Millipede.Properties.Resources.reparamStress;
        }
    }
  }
}
