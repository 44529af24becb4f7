/*
 * Runs a forward or inverse two-dimensional FFT on a grid of complex values given as separate real
 * and imaginary lists. The column and row counts set the grid layout. The transform works in place
 * on the two lists, which are then zipped into one list of Complex values for output.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using System.Drawing;
using MillipedeShared;
using Sawapansolversnet;

namespace Millipede
{
    public class MillC_UtilFFT2D : GH_Component
    {
        /// <summary>
        /// The component keeps one FFT2D instance and reuses it on every solve.
        /// </summary>
        private FFT2D fft = new FFT2D();

        public MillC_UtilFFT2D()
          : base("FFT 2D", "FFT2D", "Fast Fourier Transform in 2D", "Millipede", "Utilities")
        {
        }

        public override void CreateAttributes()
        {
            Attributes = new MillC_UICapsule(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Real", "Re", "Real parts of input values", GH_ParamAccess.list);
            pManager.AddNumberParameter("Imaginary", "Im", "Imaginary parts of input values", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Is Forward", "Fwd", "if true calculate the Forward FFT else Calculate the Inverse", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("X Resolution", "XRes", "Number of Columns in data", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Y Resolution", "YRes", "Number of Rows in data", GH_ParamAccess.item);

            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_ComplexParam("FFT", "FFT", "FFT output");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<double> realIn = new List<double>(); List<double> imagIn = new List<double>();

            if (!DA.GetDataList(0, realIn)) return;
            // Fewer than two real values ends the solve with no output.
            if (realIn.Count < 2) return;

            // When no imaginary list is supplied, it is filled with zeros to the length of the
            // real list, which makes the input purely real.
            if (!DA.GetDataList(1, imagIn)) for (int i = 0; i < realIn.Count; i++) imagIn.Add(0);

            bool isForward = true;
            DA.GetData(2, ref isForward);

            int cols = 0;
            if (!DA.GetData(3, ref cols)) return;

            int rows = 0;
            if (!DA.GetData(4, ref rows)) return;

            // Both lists are passed by ref and hold the transformed data after the call, while
            // cols and rows give the grid layout.
            if (isForward) fft.ForwardTransform(ref realIn, ref imagIn, cols, rows);
            else fft.BackwardTransform(ref realIn, ref imagIn, cols, rows);

            List<Complex> complexOut = new List<Complex>();
            // Each output pairs the real and imaginary entries at the same index, so the output
            // count equals the real list's length after the transform.
            for (int i = 0; i < realIn.Count; i++)
                complexOut.Add(new Complex(realIn[i], imagIn[i]));
            DA.SetDataList(0, complexOut);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{63521d87-9089-432c-ac1b-eba9c98a83f1}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Millipede.Properties.Resources.fft2d; }
        }
    }
}
