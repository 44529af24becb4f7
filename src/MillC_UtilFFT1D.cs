/*
 * Runs a one-dimensional forward or inverse FFT over lists of real and imaginary parts and outputs
 * the result as complex numbers. The FFT1D object transforms both lists in place, and the output
 * pairs the modified lists index by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Millipede.Properties;

using MillipedeShared;

using Sawapansolversnet;

namespace Millipede
{
    public class MillC_UtilFFT1D : GH_Component
    {
        /// <summary>
        /// One transformer is created per component and reused on every solve.
        /// </summary>
        FFT1D fft = new FFT1D();
        public MillC_UtilFFT1D()
            : base("FFT", "FFT", "Fast Fourier Transform", "Millipede", "Utilities")
        { }

        public override void CreateAttributes()
        {
            Attributes = new MillC_UICapsule(this);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Real", "Re", "Real parts of input values", GH_ParamAccess.list);
            pManager.AddNumberParameter("Imaginary", "Im", "Imaginary parts of input values", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Is Forward", "Fwd", "if true calculate the Forward FFT else Calculate the Inverse", GH_ParamAccess.item, true);
            // Only the imaginary list may be omitted.
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_ComplexParam("FFT", "FFT", "FFT output");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<double> re = new List<double>();
            List<double> im = new List<double>();

            if (!DA.GetDataList(0, re))
                return;

            // With fewer than two values, nothing is computed and nothing is output.
            if (re.Count < 2)
                return;

            // If there are no imaginary parts, zeros are added, one for each real value, so both
            // lists have the same length.
            if (!DA.GetDataList(1, im))
                for (int i = 0; i < re.Count; i++)
                    im.Add(0);

            bool isforward = true;
            DA.GetData(2, ref isforward);

            // Both lists are passed by ref and hold the transformed values afterwards.
            if (isforward)
                fft.ForwardTransform(ref re, ref im);
            else
                fft.BackwardTransform(ref re, ref im);

            List<Complex> complexOut = new List<Complex>();

            // Output length follows re.Count.
            for(int i =0; i < re.Count;i++)
            {
                complexOut.Add(new Complex(re[i], im[i]));
            }

            DA.SetDataList(0, complexOut);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{dcc1f9ae-3fb5-4bc8-ba4e-80f181b76103}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.fft1;
            }
        }
    }
}
