using System;
using Rhino.Geometry;
using SawapanStatica;

namespace SawapanStatRhino
{
    /// <summary>
    /// The eigen system of the discrete Laplace-Beltrami operator of a mesh: modes are 0-based and
    /// ascending by eigenvalue, mode 0 the constant one.
    /// </summary>
    public class REigenMesh
    {
        /// <summary>How GetEmodeMesh colours the vertices by the mode's values.</summary>
        public enum COLORMODES
        {
            NONE = 0,
            REDBLUE = 1,
            GREY = 2,
            ABSGREY = 3
        }

        /// <summary>Number of modes computed.</summary>
        public int NumberOfVectors { get; private set; }

        /// <summary>Length of each eigenvector (the vertex count).</summary>
        public int N { get; private set; }

        /// <summary>The eigenvalues, one per mode.</summary>
        public double[] Values { get; private set; } = new double[0];

        /// <summary>Spectral coefficients of the vertex x, y, z coordinates, one per mode.</summary>
        public BigVector SpectrumX { get; private set; }
        public BigVector SpectrumY { get; private set; }
        public BigVector SpectrumZ { get; private set; }

        /// <summary>Builds the system of mesh with modes modes (≤ 0 or ≥ the vertex count: all).</summary>
        public void Build(Mesh mesh, int modes)
        {
            throw new NotImplementedException();
        }

        /// <summary>The eigenvalue of mode; an invalid mode does not throw.</summary>
        public double EigenValue(int mode)
        {
            throw new NotImplementedException();
        }

        /// <summary>A copy of mode's eigenvector, or null for an invalid mode.</summary>
        public BigVector EigenVector(int mode)
        {
            throw new NotImplementedException();
        }

        /// <summary>A normalised copy of mode's eigenvector, or null for an invalid mode.</summary>
        public BigVector EigenVectorNormalized(int mode)
        {
            throw new NotImplementedException();
        }

        /// <summary>The mesh displaced by displacement × mode's values, coloured by colorMode.</summary>
        public Mesh GetEmodeMesh(int mode, double displacement, COLORMODES colorMode)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// values = Σ spectrum[k]·mode k; the mesh displaced by factor × values.
        /// </summary>
        public Mesh DisplacementBySpectrum(double factor, double[] spectrum, out BigVector values)
        {
            throw new NotImplementedException();
        }

        /// <summary>The mesh rebuilt from its spectra, mode k weighted by weights[k].</summary>
        public Mesh ReconstructFromSpectrumWeights(double[] weights)
        {
            throw new NotImplementedException();
        }

        /// <summary>The mesh rebuilt from modes m0..m1 only.</summary>
        public Mesh GetSimplifiedMesh(int m0, int m1)
        {
            throw new NotImplementedException();
        }
    }
}
