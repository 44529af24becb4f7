/*
 * Grasshopper component that reads per-beam results out of a solved RStatSystem and exposes them
 * as six parallel lists. The FE model arrives wrapped in a GH_ObjectWrapper, and anything that is
 * not an RStatSystem ends the solve with no outputs. Each beam contributes one entry to every
 * list, in the order of system.Beams. As a result, index k in any output refers to the same beam
 * across all six lists.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using SawapanStatRhino;
using GH = Grasshopper;
using RH = Rhino;
using MillipedeShared;


namespace Millipede
{
    public class MillC_FEResultFrames : GH_Component
    {
        public MillC_FEResultFrames()
            : base("Frame Results", "Frame Results",
                "Frame Results",
                "Millipede", "FESystem")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }

        public override void CreateAttributes()
        {
            MillC_UICapsule at = new MillC_UICapsule(this);
            Attributes = at;
        }
       
        protected override void RegisterInputParams(GH.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddVectorParameter("Force at start Point", "F0", "Force at start Point", GH_ParamAccess.list);
            pManager.AddVectorParameter("Force at end Point", "F1", "Force at end Point", GH_ParamAccess.list);
            pManager.AddVectorParameter("Moment at start Point", "M0", "Moment at start Point", GH_ParamAccess.list);
            pManager.AddVectorParameter("Moment at end Point", "M1", "Moment at end Point", GH_ParamAccess.list);
            pManager.AddNumberParameter("Estimate Max Stress", "S", "Estimate Max Stress", GH_ParamAccess.list);
            pManager.AddNumberParameter("Stiffness Multiplier", "Opt", "Stiffness Multiplier", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH.Kernel.Types.GH_ObjectWrapper input = new GH.Kernel.Types.GH_ObjectWrapper();
            if (!DA.GetData<GH.Kernel.Types.GH_ObjectWrapper>(0, ref input)) return;
            // A wrapped value of another type, or a null value, fails the is-check and the
            // component outputs nothing.
            if (!(input.Value is RStatSystem)) return;
            RStatSystem system = input.Value as RStatSystem;
            List<RH.Geometry.Vector3d> f0, f1, m0, m1; 
            List<double> sts, mlts;
            f0 = new List<Rhino.Geometry.Vector3d>();
            f1 = new List<Rhino.Geometry.Vector3d>();
            m0 = new List<Rhino.Geometry.Vector3d>();
            m1 = new List<Rhino.Geometry.Vector3d>();
            sts = new List<double>();
            mlts = new List<double>();

            // Every list receives exactly one item per beam, which keeps the six outputs
            // index-aligned; a system with no beams yields six empty lists.
            foreach(SawapanStatica.StatBeam b in system.Beams)
            {
                // The beam's end force is rebuilt component by component as a Rhino Vector3d,
                // since the output parameter needs Rhino vectors rather than the beam's own vector
                // type.
                f0.Add(new Rhino.Geometry.Vector3d(b.ForceAtNode0.x,b.ForceAtNode0.y,b.ForceAtNode0.z));
                f1.Add(new Rhino.Geometry.Vector3d(b.ForceAtNode1.x, b.ForceAtNode1.y, b.ForceAtNode1.z));
                m0.Add(new Rhino.Geometry.Vector3d(b.MomentAt0.x, b.MomentAt0.y, b.MomentAt0.z));
                m1.Add(new Rhino.Geometry.Vector3d(b.MomentAt1.x, b.MomentAt1.y, b.MomentAt1.z));
                // MaxStress and StiffnessMultiplier are copied exactly as read from each beam,
                // with no unit conversion.
                sts.Add(b.MaxStress);
                mlts.Add(b.StiffnessMultiplier);
            }
            
            // Outputs are written in registration order: start force, end force, start moment, end
            // moment, stress, multiplier.
            DA.SetDataList(0,f0);
            DA.SetDataList(1, f1);
            DA.SetDataList(2, m0);
            DA.SetDataList(3, m1);
            DA.SetDataList(4, sts);
            DA.SetDataList(5, mlts);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("8620de7b-0347-4c0d-b58e-8d40f98fda02"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.resframes; }
        }
    }

}
