using System;
using System.Collections.Generic;

namespace Sawapansolversnet
{
    /// <summary>
    /// 1D discrete Fourier transform of the complex sequence re + i·im, any length. The result
    /// comes back through the same lists, with im at least as long as re.
    /// </summary>
    public class FFT1D
    {
        public void ForwardTransform(ref List<double> re, ref List<double> im)
        {
            throw new NotImplementedException();
        }

        public void BackwardTransform(ref List<double> re, ref List<double> im)
        {
            throw new NotImplementedException();
        }
    }
}
