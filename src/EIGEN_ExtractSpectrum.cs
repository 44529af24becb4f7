/*
 * Reads one eigen mesh object from the generic input and publishes the U lists of its X, Y and Z
 * spectra on three number outputs. SolveInstance unwraps the input from a GH_ObjectWrapper and
 * checks its runtime type. If either step fails, it stops without setting any output.
 */
using System;

using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using SawapanStatica;
using SawapanStatRhino;
using MillipedeShared;

namespace Millipede
{
    /// <summary>
    /// Represents a component that extracts the X, Y and Z spectra of an eigen mesh system.
    /// </summary>
    public class EIGEN_ExtractSpectrum : GH_Component
    {
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        public EIGEN_ExtractSpectrum()
            : base("Extract spectrum", "Extract spectrum",
                "Extract spectrum",
                "Millipede", "Eigen")
        {
        }

        public override void CreateAttributes()
        {
            Attributes = new MillC_UICapsule(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Generic access lets any object through, so the type test in SolveInstance decides
            // what is accepted.
            pManager.AddGenericParameter("EigenSystem", "Ei", "EigenSystem", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("X", "X", "X", GH_ParamAccess.list);
            pManager.AddNumberParameter("Y", "Y", "Y", GH_ParamAccess.list);
            pManager.AddNumberParameter("Z", "Z", "Z", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // get goo
            GH_ObjectWrapper goo = new GH_ObjectWrapper();
            // When nothing arrives on the input, the solve returns and all three outputs stay
            // empty for this iteration.
            if (!DA.GetData(0, ref goo)) return;
            // A wrapped value that is not an REigenMesh, null included, ends the solve silently
            // with no runtime message, so a wrong wire gives empty outputs rather than an error.
            if (!(goo.Value is REigenMesh)) return;

            // retrieve the mesh
            var emesh = goo.Value as REigenMesh;

            // Output indices follow the registration order in RegisterOutputParams, where 0 is X,
            // 1 is Y and 2 is Z; reordering either side pairs the data with the wrong output.
            DA.SetDataList(0, emesh.SpectrumX.U);
            DA.SetDataList(1, emesh.SpectrumY.U);
            DA.SetDataList(2, emesh.SpectrumZ.U);
        }

        
        public override Guid ComponentGuid
        {
            // This GUID identifies the component in saved definitions, so changing it stops
            // existing files from finding it.
            get { return new Guid("{489E0D96-9FC7-4A3D-B0DA-F6684426FB09}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.eigen_05; }
        }
    }
}
