using System;
using System.Collections.Generic;
using MathNet.Numerics.IntegralTransforms;
using NComplex = System.Numerics.Complex;

namespace Sawapansolversnet
{
    /// <summary>
    /// 2D discrete Fourier transform of a grid of cols × rows complex values, flat and row-major
    /// (index = row*cols + col), any sizes: MathNet's 1D transform over rows, then columns. Signs and scaling as in FFT1D: forward
    /// unscaled with e^(−2πi(…)), backward scaled by 1/(cols·rows). The result comes back through
    /// the same lists; a shorter im counts as zeros.
    /// </summary>
    public class FFT2D
    {
        public void ForwardTransform(ref List<double> re, ref List<double> im, int cols, int rows)
        {
            var x = FFT1D.Pack(re, im);
            CheckSize(x.Length, cols, rows);
            Transform(x, cols, rows, Fourier.Forward);
            FFT1D.Unpack(x, ref re, ref im);
        }

        public void BackwardTransform(ref List<double> re, ref List<double> im, int cols, int rows)
        {
            var x = FFT1D.Pack(re, im);
            CheckSize(x.Length, cols, rows);
            Transform(x, cols, rows, Fourier.Inverse);
            FFT1D.Unpack(x, ref re, ref im);
        }

        /// <summary>The 1D transform t over each row, then over each column.</summary>
        private static void Transform(NComplex[] x, int cols, int rows, Action<NComplex[], FourierOptions> t)
        {
            var row = new NComplex[cols];
            for (int r = 0; r < rows; r++)
            {
                Array.Copy(x, r * cols, row, 0, cols);
                t(row, FourierOptions.Matlab);
                Array.Copy(row, 0, x, r * cols, cols);
            }
            var col = new NComplex[rows];
            for (int c = 0; c < cols; c++)
            {
                for (int r = 0; r < rows; r++) col[r] = x[r * cols + c];
                t(col, FourierOptions.Matlab);
                for (int r = 0; r < rows; r++) x[r * cols + c] = col[r];
            }
        }

        private static void CheckSize(int count, int cols, int rows)
        {
            if (cols < 1 || rows < 1 || count != cols * rows) throw new ArgumentException(count + " values do not fill " + cols + " columns × " + rows + " rows");
        }
    }
}
