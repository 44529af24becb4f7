/*
 * Converts a solved 2D FE model into a triangle-mesh description plus a unit vector per node, then
 * hands both to the base class's RepSolveInstance. Vertices come from the nodes and each quad is
 * split into two triangles. The per-vertex vectors are the normalised first principal-stress
 * directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System.Drawing;
using SawapanStatica;
using Grasshopper;
using MillipedeShared;
using Rhino.Geometry;
using SawapanStatRhino;

namespace Millipede 
{
    /// <summary>
    /// This class creates mesh from a fe system after solving
    /// </summary>
    public class MillC_Topo2dResultsPattern : ReparamTypeComponent 
    {

public MillC_Topo2dResultsPattern()
  : base("Stress Pattern","Stress Pattern","Stress Pattern","Millipede","Topostruct2D")
{}

public override GH_Exposure Exposure
{
  get{return GH_Exposure.senary;}
}

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // The FE model is registered first, so it sits at index 0, ahead of the inputs the
            // base class adds.
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
            RepRegisterInputParams(pManager);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            RepRegisterOutputParams(pManager);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ObjectWrapper ow = new GH_ObjectWrapper();
            if (!DA.GetData(0, ref ow)) return;
            if (!(ow.Value is RStatSystem2D)) return;
            RStatSystem2D FESystem = ow.Value as RStatSystem2D; 

            List<C_vector> Source = new List<C_vector>();
            // Each quad contributes six indices (two triangles of three), so this capacity equals
            // the final count.
            List<int> Faces = new List<int>(FESystem.Quads.Count * 6);
            List<C_vector> EigenVectors = new List<C_vector>();

            C_vector CV;
            // Source and EigenVectors are filled together, one entry per node in Nodes.Values
            // order, so their indices line up.
            foreach (var nd in FESystem.Nodes.Values)
            {
                Source.Add(nd.p.To3D());
                CV=nd.Stress.EigenVec1.To3D();
                CV.Normalize();
                EigenVectors.Add(CV);

            }


            foreach (var qq in FESystem.Quads.Values)
            {
                // Node ids are used directly as vertex indices, so each id must equal that node's
                // position in Source. The quad 0-1-2-3 is split along its 0-2 diagonal into
                // triangles (0,1,2) and (0,2,3).
                Faces.Add(qq.nd[0].id);
                Faces.Add(qq.nd[1].id);
                Faces.Add(qq.nd[2].id);
                Faces.Add(qq.nd[0].id);
                Faces.Add(qq.nd[2].id);
                Faces.Add(qq.nd[3].id);
            }
            #region "Compute Scalars"
            base.RepSolveInstance(DA, Source, Faces, EigenVectors);
        #endregion
                
        }



        public override Guid ComponentGuid
        {
            get { return new Guid("{10E0D28A-5711-4453-AB98-1A47B3BA9048}"); }
        }

        protected override Bitmap Icon
        {
            get { return Properties.Resources.stresslines; }
        }

        
    }
}
