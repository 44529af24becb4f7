using System.Collections.Generic;
using MathNet.Numerics.IntegralTransforms;
using NComplex = System.Numerics.Complex;

namespace Sawapansolversnet
{
    /// <summary>
    /// 1D discrete Fourier transform of the complex sequence re + i·im, any length (MathNet).
    /// Forward: X[k] = Σ x[n]·e^(−2πi·kn/N), unscaled; backward: e^(+2πi·kn/N) scaled by 1/N, so it
    /// undoes the forward one. The result comes back through the same lists, im as long as re
    /// (a shorter im counts as zeros).
    /// </summary>
    public class FFT1D
    {
        public void ForwardTransform(ref List<double> re, ref List<double> im)
        {
            var x = Pack(re, im);
            Fourier.Forward(x, FourierOptions.Matlab);
            Unpack(x, ref re, ref im);
        }

        public void BackwardTransform(ref List<double> re, ref List<double> im)
        {
            var x = Pack(re, im);
            Fourier.Inverse(x, FourierOptions.Matlab);
            Unpack(x, ref re, ref im);
        }

        internal static NComplex[] Pack(List<double> re, List<double> im)
        {
            var x = new NComplex[re.Count];
            for (int i = 0; i < x.Length; i++) x[i] = new NComplex(re[i], i < im.Count ? im[i] : 0.0);
            return x;
        }

        internal static void Unpack(NComplex[] x, ref List<double> re, ref List<double> im)
        {
            re = new List<double>(x.Length);
            im = new List<double>(x.Length);
            foreach (NComplex c in x)
            {
                re.Add(c.Real);
                im.Add(c.Imaginary);
            }
        }
    }
}
