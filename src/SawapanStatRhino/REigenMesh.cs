using System;
using System.Drawing;
using System.Linq;
using Rhino.Geometry;
using SawapanStatica;
using Sawapansolversnet;

namespace SawapanStatRhino
{
    /// <summary>
    /// The eigen system of the discrete Laplace-Beltrami operator of a mesh: modes are 0-based and
    /// ascending by eigenvalue, mode 0 the constant one. With the cotangent matrix L and the lumped
    /// vertex areas M, the symmetric S = M^-1/2 L M^-1/2 is solved; its orthonormal φ give the modes
    /// v = M^-1/2 φ, orthonormal under the area-weighted product, so a coordinate's spectrum is
    /// c_k = Σ a_i x_i v_k[i] and x = Σ c_k v_k exactly when all modes are kept.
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

        private Mesh source;
        private double[][] modes = new double[0][];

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
            source = mesh.DuplicateMesh();
            source.Normals.ComputeNormals();
            Mesh tri = mesh.DuplicateMesh();
            tri.Faces.ConvertQuadsToTriangles();
            int n = N = tri.Vertices.Count;
            var s = new double[n * n];
            var area = new double[n];
            var p = new Point3d[3];
            foreach (MeshFace f in tri.Faces)
            {
                int[] v = { f.A, f.B, f.C };
                for (int j = 0; j < 3; j++) p[j] = tri.Vertices[v[j]];
                double a2 = Vector3d.CrossProduct(p[1] - p[0], p[2] - p[0]).Length;
                for (int j = 0; j < 3; j++)
                {
                    area[v[j]] += a2 / 6.0;
                    int q = v[(j + 1) % 3], r = v[(j + 2) % 3];
                    // the edge q-r gets ½·cot of the angle opposite it, at corner j
                    double w = 0.5 * ((p[(j + 1) % 3] - p[j]) * (p[(j + 2) % 3] - p[j])) / a2;
                    s[q * n + r] -= w; s[r * n + q] -= w; s[q * n + q] += w; s[r * n + r] += w;
                }
            }
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++) s[i * n + j] /= Math.Sqrt(area[i] * area[j]);
            var es = new C_eigensystemRSymD();
            es.CalculateEigenSystem(s, n, modes);
            NumberOfVectors = es.NumberOfVectorsCalculated;
            Values = es.EigenValues;
            this.modes = new double[NumberOfVectors][];
            SpectrumX = new BigVector(NumberOfVectors);
            SpectrumY = new BigVector(NumberOfVectors);
            SpectrumZ = new BigVector(NumberOfVectors);
            for (int k = 0; k < NumberOfVectors; k++)
            {
                // sign: the first component of (nearly) the largest magnitude is positive
                var phi = new double[n];
                Array.Copy(es.EigenVectors, k * n, phi, 0, n);
                double big = phi.Max(Math.Abs), sign = phi.First(u => Math.Abs(u) >= big * (1 - 1e-6)) < 0 ? -1 : 1;
                var vk = this.modes[k] = new double[n];
                for (int i = 0; i < n; i++)
                {
                    vk[i] = sign * phi[i] / Math.Sqrt(area[i]);
                    Point3f x = source.Vertices[i];
                    SpectrumX.U[k] += area[i] * x.X * vk[i];
                    SpectrumY.U[k] += area[i] * x.Y * vk[i];
                    SpectrumZ.U[k] += area[i] * x.Z * vk[i];
                }
            }
        }

        /// <summary>The eigenvalue of mode; NaN for an invalid mode.</summary>
        public double EigenValue(int mode)
        {
            return mode >= 0 && mode < NumberOfVectors ? Values[mode] : double.NaN;
        }

        /// <summary>A copy of mode's eigenvector (area-orthonormal), or null for an invalid mode.</summary>
        public BigVector EigenVector(int mode)
        {
            if (mode < 0 || mode >= NumberOfVectors) return null;
            var v = new BigVector(N);
            modes[mode].CopyTo(v.U, 0);
            return v;
        }

        /// <summary>A copy of mode's eigenvector scaled to unit length, or null for an invalid mode.</summary>
        public BigVector EigenVectorNormalized(int mode)
        {
            BigVector v = EigenVector(mode);
            if (v == null) return null;
            double l = Math.Sqrt(v.U.Sum(u => u * u));
            for (int i = 0; i < N; i++) v.U[i] /= l;
            return v;
        }

        /// <summary>
        /// The mesh displaced along its vertex normals by displacement × mode's abs-max normalised
        /// values (zero for an invalid mode), coloured by colorMode.
        /// </summary>
        public Mesh GetEmodeMesh(int mode, double displacement, COLORMODES colorMode)
        {
            BigVector v = EigenVector(mode) ?? new BigVector(N);
            v.NormalizeAbsMax();
            Mesh m = Displaced(v.U, displacement);
            m.VertexColors.Clear();
            if (colorMode == COLORMODES.NONE) return m;
            foreach (double t in v.U)
            {
                int g = (int)Math.Round(255 * (1 - Math.Abs(t)));
                if (colorMode == COLORMODES.REDBLUE) m.VertexColors.Add(t >= 0 ? Color.FromArgb(255, g, g) : Color.FromArgb(g, g, 255));
                else
                {
                    g = (int)Math.Round(colorMode == COLORMODES.GREY ? 127.5 * (1 + t) : 255 * Math.Abs(t));
                    m.VertexColors.Add(Color.FromArgb(g, g, g));
                }
            }
            return m;
        }

        /// <summary>
        /// values = Σ spectrum[k]·mode k (abs-max normalised modes; missing weights count as 0);
        /// the mesh displaced along its vertex normals by factor × values.
        /// </summary>
        public Mesh DisplacementBySpectrum(double factor, double[] spectrum, out BigVector values)
        {
            values = new BigVector(N);
            for (int k = 0; k < Math.Min(spectrum.Length, NumberOfVectors); k++)
            {
                BigVector v = EigenVector(k);
                v.NormalizeAbsMax();
                for (int i = 0; i < N; i++) values.U[i] += spectrum[k] * v.U[i];
            }
            return Displaced(values.U, factor);
        }

        /// <summary>The mesh rebuilt from its spectra, mode k weighted by weights[k] (missing: 0).</summary>
        public Mesh ReconstructFromSpectrumWeights(double[] weights)
        {
            return Rebuild(k => k < weights.Length ? weights[k] : 0.0);
        }

        /// <summary>The mesh rebuilt from modes m0..m1 (inclusive) only, of those computed.</summary>
        public Mesh GetSimplifiedMesh(int m0, int m1)
        {
            return Rebuild(k => k >= m0 && k <= m1 ? 1.0 : 0.0);
        }

        private Mesh Rebuild(Func<int, double> weight)
        {
            var p = new Point3d[N];
            for (int k = 0; k < NumberOfVectors; k++)
            {
                var c = new Vector3d(SpectrumX.U[k], SpectrumY.U[k], SpectrumZ.U[k]) * weight(k);
                for (int i = 0; i < N; i++) p[i] += c * modes[k][i];
            }
            return WithVertices(p);
        }

        private Mesh Displaced(double[] d, double factor)
        {
            var p = new Point3d[N];
            for (int i = 0; i < N; i++) p[i] = (Point3d)source.Vertices[i] + factor * d[i] * (Vector3d)source.Normals[i];
            return WithVertices(p);
        }

        /// <summary>A new mesh with the source's faces and the given vertices.</summary>
        private Mesh WithVertices(Point3d[] p)
        {
            Mesh m = source.DuplicateMesh();
            for (int i = 0; i < N; i++) m.Vertices[i] = (Point3f)p[i];
            m.Normals.ComputeNormals();
            return m;
        }
    }
}
