/*
 * Grasshopper component that takes an REigenMesh from a generic input and a list of numbers. It
 * outputs the mesh that the eigen object returns from ReconstructFromSpectrumWeights when given
 * those numbers as an array. If the input is not an REigenMesh, the solve ends with no output set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using System.Windows.Forms;

using SawapanStatRhino;
using SawapanStatica;
using Grasshopper.Kernel.Types;

namespace Millipede
{
    public class EIGEN_ReconstructFromSpectrum : GH_Component
    {
        public EIGEN_ReconstructFromSpectrum()
            : base(
            "Reconstruct",
            "Reconstruct",
            "Reconstruct From spectrums",
            "Millipede", "Eigen")
        {
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // Places the component in the sixth exposure tier of its panel.
                return GH_Exposure.senary;

            }
        }
        public override void CreateAttributes()
        {

            // Uses the shared capsule attributes to draw the component on the canvas.
            MillipedeShared.MillC_UICapsule attr = new MillipedeShared.MillC_UICapsule(this);
            this.Attributes = attr;
        }


        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("EigenSystem", "Ei", "EigenSystem", GH_ParamAccess.item);
            pManager.AddNumberParameter("S", "S", "S", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            GH_ObjectWrapper goo = new GH_ObjectWrapper();
            if (!DA.GetData(0, ref goo)) { return; }
            // The wrapped value is type-checked before the cast, so the following as-cast cannot
            // yield null; any other object, such as a plain mesh, leaves the output empty.
            if (!(goo.Value is REigenMesh)) { return; }

            REigenMesh eigenmesh = goo.Value as REigenMesh;

            List<double> weights = new List<double>();
            // The result of GetDataList is not checked, so an empty weight list reaches the
            // reconstruction as a zero-length array.
            DA.GetDataList(1, weights);


            // The weights are handed over in input order; how they map onto the spectrum is
            // decided inside REigenMesh.
            DA.SetData(0, eigenmesh.ReconstructFromSpectrumWeights(weights.ToArray()));


        }
        #region I/O settings
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{F6B2A9B0-275E-4FAF-AC47-C9383DE8D8A8}");
            }
        }
        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.eigen_07;
            }
        }
        #endregion
    }
}
