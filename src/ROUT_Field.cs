/*
 * Reads a reparameterized system through the base class and outputs, for each vertex, its position
 * and one vector taken from its data. The base SolveInstance checks the System input and only then
 * calls PostSolveInstance, which fills two parallel lists in Vertices order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using System.Drawing;
using SawapanStatica;
using Grasshopper.GUI.Canvas;
using Rhino.Geometry;
using Grasshopper.GUI;
using Grasshopper;
using MillipedeShared;
using SawapanStatRhino;

namespace Millipede 
{
    public class ROUT_Field : ReparamTypeOutputComponent 
    {

        public ROUT_Field()
            : base("Vector Field", "Vector Field", "Extracts the vector field from the reparameterized surface"){}

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Adding nothing here keeps System as the only input, at the index the base class
            // records.
            base.RegisterInputParams(pManager);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "Points", "Points", GH_ParamAccess.list);
            pManager.AddVectorParameter("Vectors", "Vectors", "Vectors", GH_ParamAccess.list);
        }
        protected override void PostSolveInstance(RReparam repsystem, IGH_DataAccess DA)
        {
            List<Point3d> Positions = new List<Point3d>();
            List<Vector3d> Vectors = new List<Vector3d>();
            foreach (var vX in repsystem.Vertices)
            {
                Positions.Add(vX.P.ToPoint3d());
                // The vector is the first entry of KScaled on the vertex's D. Item i of Vectors
                // therefore belongs to Positions[i].
                Vectors.Add(vX.D.KScaled[0].ToVector3d());
            }
            DA.SetDataList(0, Positions);
            DA.SetDataList(1, Vectors);
        }


        #region internals
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.RepVectors;
            }
        }

        public override Guid ComponentGuid
        {get{return new Guid("{621b004a-76ae-413e-a180-9dd9871de7d7}");}}
		#endregion

    }
}
