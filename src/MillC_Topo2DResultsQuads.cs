/*
 * Reads a solved 2D FE model and outputs four per-cell lists: a principal-stress plane, the two
 * principal stresses, the von Mises stress and the density of each quad. The lists are filled in
 * one pass over Quads.Values, so item i of every list belongs to the same cell. A missing input,
 * or one that is not an RStatSystem2D, ends the solve with no outputs set.
 */
using System;
using System.Collections.Generic;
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
    /// This class outputs the per cell results of a solved fe system
    /// </summary>
    public class MillC_Topo2DResultsQuads : GH_Component 
    {
public MillC_Topo2DResultsQuads()
            : base("2D Cell Results","2D Cell Results","2D Cell Results","Millipede","Topostruct2D")
        {
        }

public override GH_Exposure Exposure
{
  // Places the component in the fifth toolbar group of its panel.
  get{return GH_Exposure.quinary;}
}

        public override void CreateAttributes()
        {
            m_attributes = new MillC_UICapsule(this);
        }


        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Principal Stress Planes", "PStressP", "Principal Stress Planes", GH_ParamAccess.list);
            pManager.AddVectorParameter("Principal Stresses", "PStress", "Principal stress values [1,2] stored as a vector", GH_ParamAccess.list);
            pManager.AddNumberParameter("VonMises Stress", "VStress", "Von Mises Stress", GH_ParamAccess.list);
            pManager.AddNumberParameter("Density", "Density", "Density", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ObjectWrapper ow = new GH_ObjectWrapper();
            if (!DA.GetData(0, ref ow))return;
            // The wrapper may hold any object; anything other than an RStatSystem2D is ignored
            // rather than reported.
            if (!(ow.Value is RStatSystem2D)) return; 
            RStatSystem2D FESystem = ow.Value as RStatSystem2D;


            List<Plane> Planes = new List<Plane>();
            List<Vector3d> Stresses = new List<Vector3d>();
            List<double> VonMises = new List<double>();
            List<double> Dens = new List<double>();

            foreach (var qq in FESystem.Quads.Values)
            {
                VonMises.Add(qq.VonMisesStress);
                // Rhino's Plane constructor uses the first eigenvector as the X axis and builds
                // the Y axis from the second, orthogonalised against the first, with the origin at
                // the cell centre.
                Planes.Add(new Plane(qq.CentrePoint.ToPoint3d(), qq.Stress.EigenVec1.ToVector3d(), qq.Stress.EigenVec2.ToVector3d()));
                // The two principal values are packed into X and Y with Z fixed at 0; the vector
                // is a holder for the values, not a direction.
                Stresses.Add(new Vector3d(qq.Stress.EigenVal1, qq.Stress.EigenVal2, 0));
                Dens.Add(qq.Density);
            }

            DA.SetDataList(0, Planes);
            DA.SetDataList(1, Stresses);
            DA.SetDataList(2, VonMises);
            DA.SetDataList(3, Dens);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{9EA2D372-00A7-4C80-A78B-B9220581331F}"); }
        }

        protected override Bitmap Icon
        {
            get { return Properties.Resources.resquads; }
        }


    }
}
