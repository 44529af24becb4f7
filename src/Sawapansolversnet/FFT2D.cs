using System;
using System.Collections.Generic;

namespace Sawapansolversnet
{
    /// <summary>
    /// 2D discrete Fourier transform of a grid of cols × rows complex values, flat and row-major
    /// (index = row*cols + col). The result comes back through the same lists.
    /// </summary>
    public class FFT2D
    {
        public void ForwardTransform(ref List<double> re, ref List<double> im, int cols, int rows)
        {
            throw new NotImplementedException();
        }

        public void BackwardTransform(ref List<double> re, ref List<double> im, int cols, int rows)
        {
            throw new NotImplementedException();
        }
    }
}
