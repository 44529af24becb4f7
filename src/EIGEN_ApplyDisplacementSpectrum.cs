/*
 * Grasshopper component that takes an eigen-analysis result, a list of spectrum numbers and a
 * displacement factor, and hands all three to the eigen mesh. The mesh returns a displaced mesh
 * and a vector of values, which become the two outputs. When the first input is missing or is not
 * an REigenMesh, the solve ends with no output set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

using SawapanStatRhino;
using SawapanStatica;

namespace Millipede
{
    public class EIGEN_ApplyDisplacementSpectrum : GH_Component
    {
        public EIGEN_ApplyDisplacementSpectrum()
          : base("Displace By Spectrum", "Displace By Spectrum",
              "Displace By Spectrum",
              "Millipede", "Eigen")
        {
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }
        public override void CreateAttributes()
        {
            MillipedeShared.MillC_UICapsule uiX = new MillipedeShared.MillC_UICapsule(this);
            Attributes = uiX;
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("EigenSystem", "Ei", "EigenSystem", GH_ParamAccess.item);
            // When nothing is connected, this defaults to the two-entry list {0, 1}. The list goes
            // to DisplacementBySpectrum unchanged as an array, so that method decides what its
            // length and entries mean.
            pManager.AddNumberParameter("Spectrum", "S", "Spectrum", GH_ParamAccess.list, new double[] { 0, 1 });
            pManager.AddNumberParameter("Displacement", "D", "Displacement", GH_ParamAccess.item, 1);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.item);
            pManager.AddNumberParameter("Values", "Values", "Values", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Grasshopper.Kernel.Types.GH_ObjectWrapper gh_typewrapper = new Grasshopper.Kernel.Types.GH_ObjectWrapper();
            if (!DA.GetData(0, ref gh_typewrapper)) return;

            // The generic input accepts any object, so this type test is the only guard. A wrong
            // type exits silently, with no runtime message.
            if (!(gh_typewrapper.Value is REigenMesh)) return;
            REigenMesh eigenMesh = gh_typewrapper.Value as REigenMesh;

            List<double> spectrum = new List<double>();
            DA.GetDataList(1, spectrum);
            // An unconnected input still yields its default of 1. GetData's result is ignored, so
            // if the read fails the factor stays 0.
            double displacementfactor = 0;
            DA.GetData(2, ref displacementfactor);
            BigVector values;
            // values is an out parameter filled by this call. Its U array becomes the second
            // output.
            Mesh m = eigenMesh.DisplacementBySpectrum(displacementfactor, spectrum.ToArray(), out values);
            DA.SetData(0, m);
            DA.SetDataList(1, values.U);
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{6662C547-88A5-4E24-9845-0CDD0991FC8F}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Millipede.Properties.Resources.eigen_06;
            }
        }
    }
}
