/*
 * Reads a 3D FE model and flattens its per-cell results into four parallel lists: a principal
 * stress plane, the three principal stress values packed into a vector, the Von Mises stress and
 * the density. SolveInstance walks statsys.Cubes.Values once and appends one entry to each list
 * per cell. Index i of every output therefore refers to the same cell. All outputs stay empty when
 * the input is missing or is not an RStatSystem3D.
 */
using System;
using System.Collections.Generic;

using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using SawapanStatRhino;
using MillipedeShared;

namespace Millipede
{
    /// <summary>
    /// Represents the Millipede 3D Topology system with four outputs
    /// Planes of Maximum Principal Stress
    /// Maximum Principal Stress
    /// Von Mises Stress
    /// Density
    /// </summary>
    public class MillC_Topo3DResultsCells : GH_Component
    {
        
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }

        public MillC_Topo3DResultsCells()
            : base("3D Cell Results", "3D Cell Results",
            "3D Cell Results",
            "Millipede", "Topostruct3D")
        {
        }

        public override void CreateAttributes()
        {
            Attributes = new MillC_UICapsule(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            //cell results
            pManager.AddPlaneParameter("Principal Stress Planes", "PStressP", "Principal Stress Planes", GH_ParamAccess.list);
            pManager.AddVectorParameter("Principal Stresses", "PStress", "Principal stress values [1,2,3] stored as a vector", GH_ParamAccess.list);
            pManager.AddNumberParameter("VonMises Stress", "VStress", "Von Mises Stress", GH_ParamAccess.list);
            // These four output indices must match the SetDataList calls at the end of
            // SolveInstance.
            pManager.AddNumberParameter("Density", "Density", "Density", GH_ParamAccess.list);   
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ObjectWrapper goo = new GH_ObjectWrapper();
            if (!DA.GetData(0, ref goo))
                return;
            // A null or non-matching wrapped value stops the solve without any warning.
            if (!(goo.Value is RStatSystem3D))
                return;

            var statsys = goo.Value as RStatSystem3D;

            //results lists
            List<Plane> pl = new List<Plane>();
            List<Vector3d> pstress = new List<Vector3d>();
            List<double> vm = new List<double>();
            List<double> den = new List<double>();

            //for each problem cell
            foreach (var cell in statsys.Cubes.Values)
            {
                // The principal stress system is read once per cell and feeds both the plane and
                // the stress vector. The plane sits at the cell's centre point and takes Vector[0]
                // and Vector[1] as its X and Y directions; Rhino derives the normal from those
                // two.
                var psystem = cell.PrincipalStressSystem;

                //vm
                vm.Add(cell.VonMisesStress);

                //principal stress
                pl.Add(new Plane(cell.CentrePoint.ToPoint3d(), psystem.Vector[0].ToVector3d(), psystem.Vector[1].ToVector3d()));
                // Values[0], [1] and [2] become the X, Y and Z of the vector, in the [1,2,3] order
                // named in the output description. For example, values 5, -2 and 0.3 give the
                // vector (5, -2, 0.3).
                pstress.Add(new Vector3d(psystem.Values[0],psystem.Values[1],psystem.Values[2]));

                //density
                den.Add(cell.Density);
            }

            //setting the output
            DA.SetDataList(0, pl);
            // All four lists are filled in the same loop, so they always have equal length and one
            // shared order, the order in which Cubes.Values enumerates the cells.
            DA.SetDataList(1, pstress);
            DA.SetDataList(2, vm);
            DA.SetDataList(3, den);
        }

        public override Guid ComponentGuid
        {
            // This GUID identifies the component in saved definitions, so changing it stops
            // existing files from finding it.
            get { return new Guid("{85b709b5-f9f8-4f91-84b8-002ee483444b}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.topo3dcellresults; }
        }
    }
}
