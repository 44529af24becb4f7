using System;
using System.Linq;

namespace SawapanStatica
{
    /// <summary>
    /// A node of the frame and shell model. Position p, results u (displacement) and r (rotation),
    /// applied force Load [N], fixed DOFs SupportType.
    /// </summary>
    public partial class StatNode
    {
        /// <summary>Index of the node: its position in the system's Nodes list.</summary>
        public int id;
        public C_vector p;
        public C_vector u = new C_vector();
        public C_vector r = new C_vector();
        public C_vector Load = new C_vector();
        public BOUNDARYCONDITIONS SupportType;

        /// <summary>Scratch counter for algorithms that visit nodes.</summary>
        public int TempCount;

        public StatNode(int id, C_vector p)
        {
            this.id = id;
            this.p = p;
        }
    }

    /// <summary>
    /// A straight frame element from Node0 to Node1. AppliedLoad [N/m] is a global line load; the
    /// results are the end forces and moments (global axes), the largest stress and the
    /// optimisation's stiffness multiplier.
    /// </summary>
    public partial class StatBeam
    {
        public StatNode Node0;
        public StatNode Node1;
        public StatCrossSection CrossSection;
        public C_vector UpVector = new C_vector(0, 0, 1);
        public C_vector AppliedLoad = new C_vector();
        public C_vector ForceAtNode0 = new C_vector();
        public C_vector ForceAtNode1 = new C_vector();
        public C_vector MomentAt0 = new C_vector();
        public C_vector MomentAt1 = new C_vector();
        public double MaxStress;
        public double StiffnessMultiplier = 1.0;

        public StatBeam(StatNode n0, StatNode n1, StatCrossSection crossSection)
        {
            Node0 = n0;
            Node1 = n1;
            CrossSection = crossSection;
        }

        /// <summary>Line load [N/m] of the last solve, global: AppliedLoad, the load case's line loads and the self weight.</summary>
        public C_vector TotalLoad = new C_vector();

        public double Length { get { return (Node1.p - Node0.p).Length; } }

        /// <summary>
        /// Local axes at Node0: Ex along the beam, Ez towards UpVector (global X, then Y, when that is along the beam), Ey = Ez × Ex.
        /// </summary>
        public CCoordSystem Axes()
        {
            C_vector ex = Node1.p - Node0.p, ez = null;
            ex.Normalize();
            foreach (C_vector up in new[] { UpVector, new C_vector(1, 0, 0), new C_vector(0, 1, 0) })
            {
                ez = up - ex * (up * ex);
                if (ez.Normalize() > 1e-6 * up.Length) break;
            }
            return new CCoordSystem(Node0.p, ex, C_vector.Cross(ez, ex), ez);
        }
    }

    /// <summary>
    /// A four-node shell element (nodes in cyclic order; a triangle repeats a node). Its local frame
    /// Csys has Ex along edge 0-1 and Ez along the normal. The results MembraneForce (N/m)
    /// and Moment (bending moments, N·m/m) are tensors in Csys.
    /// </summary>
    public partial class StatShellQuad
    {
        public StatNode[] Node;
        public StatMaterial Material;
        public double Thickness;
        public C_vector AppliedAreaLoad = new C_vector();
        public double NormalAreaLoad;
        public double Area;
        public C_vector Centre;
        public CCoordSystem Csys;
        public TensorSym MembraneForce = new TensorSym();
        public TensorSym Moment = new TensorSym();
        public double NormalDisplacement;
        public double VonMisesStressMax;
        public double StiffnessMultiplier = 1.0;

        public StatShellQuad(StatNode n0, StatNode n1, StatNode n2, StatNode n3, StatMaterial material, double thickness)
        {
            Node = new[] { n0, n1, n2, n3 };
            Material = material;
            Thickness = thickness;
            UpdateGeometry();
        }

        /// <summary>Computes Centre, Area (two triangles split at 0-2) and Csys from the node positions.</summary>
        public void UpdateGeometry()
        {
            C_vector p0 = Node[0].p, p1 = Node[1].p, p2 = Node[2].p, p3 = Node[3].p;
            Centre = (p0 + p1 + p2 + p3) * 0.25;
            Area = 0.5 * (C_vector.Cross(p1 - p0, p2 - p0).Length + C_vector.Cross(p2 - p0, p3 - p0).Length);
            C_vector ez = C_vector.Cross(p2 - p0, p3 - p1);
            if (ez.Normalize() == 0) ez = C_vector.Cross(p1 - p0, p2 - p0);
            ez.Normalize();
            C_vector ex = p1 - p0;
            ex = ex - ez * (ex * ez);
            ex.Normalize();
            Csys = new CCoordSystem(Centre, ex, C_vector.Cross(ez, ex), ez);
        }

        /// <summary>
        /// Fills t with the stress [Pa] in Csys at a layer (-1 bottom, 0 mid, +1 top):
        /// (MembraneForce/Thickness + layer·6·Moment/Thickness²) / StiffnessMultiplier (the multiplier
        /// scales the material, as a beam's scales its area), and es with its principal system.
        /// </summary>
        public void GetStressTensor(ref TensorSym t, double layer, ref EigenSystem2D es)
        {
            if (t == null) t = new TensorSym();
            double h = Thickness * StiffnessMultiplier, b = 6 * layer / (h * Thickness);
            t.Set(MembraneForce.xx / h + b * Moment.xx, MembraneForce.xy / h + b * Moment.xy, MembraneForce.yy / h + b * Moment.yy);
            t.BuildEigenSystem(ref es, Csys);
        }

        static readonly double[] R = { -1, 1, 1, -1 }, S = { -1, -1, 1, 1 };

        /// <summary>True for a triangle: the last node repeats the third.</summary>
        bool Tri { get { return Node[2] == Node[3]; } }

        /// <summary>Integration points (r, s, weight): 2×2 Gauss on the quad, three points on a triangle (r, s ≥ 0, r + s ≤ 1).</summary>
        double[][] Points()
        {
            double g = Math.Sqrt(1.0 / 3), a = 1.0 / 6, b = 2.0 / 3;
            return Tri ? new[] { new[] { a, a, a }, new[] { b, a, a }, new[] { a, b, a } } : Enumerable.Range(0, 4).Select(i => new[] { R[i] * g, S[i] * g, 1.0 }).ToArray();
        }

        /// <summary>
        /// Shape functions N, ∂N/∂r, ∂N/∂s, ∂N/∂x, ∂N/∂y at (r, s) of the corners projected on Csys (bilinear, or
        /// linear on a triangle with the fourth zero); J = (∂x/∂r, ∂y/∂r, ∂x/∂s, ∂y/∂s); returns det J.
        /// </summary>
        double Shape(double r, double s, double[][] n, double[] J)
        {
            for (int i = 0; i < 4; i++)
            {
                n[0][i] = Tri ? (i == 0 ? 1 - r - s : i == 1 ? r : i == 2 ? s : 0) : (1 + R[i] * r) * (1 + S[i] * s) / 4;
                n[1][i] = Tri ? (i == 0 ? -1 : i == 1 ? 1 : 0) : R[i] * (1 + S[i] * s) / 4;
                n[2][i] = Tri ? (i == 0 ? -1 : i == 2 ? 1 : 0) : S[i] * (1 + R[i] * r) / 4;
            }
            for (int k = 0; k < 4; k++) J[k] = Enumerable.Range(0, 4).Sum(i => n[1 + k / 2][i] * ((Node[i].p - Centre) * (k % 2 == 0 ? Csys.Ex : Csys.Ey)));
            double det = J[0] * J[3] - J[1] * J[2];
            for (int i = 0; i < 4; i++)
            {
                n[3][i] = (J[3] * n[1][i] - J[1] * n[2][i]) / det;
                n[4][i] = (J[0] * n[2][i] - J[2] * n[1][i]) / det;
            }
            return det;
        }

        /// <summary>Rows over the 24 local DOFs of the covariant transverse shears at the tying points: the element's shape alone sets them.</summary>
        double[][] TyingRows()
        {
            var n = new double[5][].Select(a => new double[4]).ToArray();
            var J = new double[4];
            // Tying points (r, s) with the weights of γr and γs: quad γr at (0, ∓1), γs at (∓1, 0); triangle γr at
            // (½, 0), γs at (0, ½), γs − γr at (½, ½). Covariant γξ = ∂w/∂ξ + β·∂x/∂ξ with βx = θy, βy = −θx.
            double[][] at = Tri ? new[] { new[] { .5, 0, 1, 0 }, new[] { 0, .5, 0, 1 }, new[] { .5, .5, -1, 1 } }
                : new[] { new[] { 0, -1.0, 1, 0 }, new[] { 0, 1.0, 1, 0 }, new[] { -1.0, 0, 0, 1 }, new[] { 1.0, 0, 0, 1 } };
            var t = new double[at.Length][];
            for (int e = 0; e < at.Length; e++)
            {
                Shape(at[e][0], at[e][1], n, J);
                double wr = at[e][2], ws = at[e][3];
                t[e] = new double[24];
                for (int i = 0; i < 4; i++)
                {
                    t[e][6 * i + 2] = wr * n[1][i] + ws * n[2][i];
                    t[e][6 * i + 4] = n[0][i] * (wr * J[0] + ws * J[2]);
                    t[e][6 * i + 3] = -n[0][i] * (wr * J[1] + ws * J[3]);
                }
            }
            return t;
        }

        /// <summary>
        /// Strain rows over the 24 local DOFs (u, v, w, θx, θy, θz per corner) at (r, s): membrane εx, εy, γxy;
        /// curvatures κx, κy, κxy; transverse shears γxz, γyz from the covariant shears t = TyingRows() tied at the edge
        /// middles (MITC4 on a quad, MITC3 on a triangle); the drilling term θz − ½(∂v/∂x − ∂u/∂y). Returns det J.
        /// </summary>
        double Strains(double r, double s, double[][] B, double[][] t)
        {
            var n = new double[5][].Select(a => new double[4]).ToArray();
            var J = new double[4];
            double det = Shape(r, s, n, J);
            for (int k = 0; k < 9; k++) B[k] = new double[24];
            for (int i = 0; i < 4; i++)
            {
                int o = 6 * i;
                double nx = n[3][i], ny = n[4][i];
                B[0][o] = B[2][o + 1] = nx;
                B[1][o + 1] = B[2][o] = ny;
                B[3][o + 4] = nx;
                B[4][o + 3] = -ny;
                B[5][o + 4] = ny;
                B[5][o + 3] = -nx;
                B[8][o + 5] = n[0][i];
                B[8][o + 1] = -0.5 * nx;
                B[8][o] = 0.5 * ny;
            }
            for (int a = 0; a < 24; a++)
            {
                double c = Tri ? t[1][a] - t[0][a] - t[2][a] : 0;
                double gr = Tri ? t[0][a] + c * s : 0.5 * ((1 - s) * t[0][a] + (1 + s) * t[1][a]);
                double gs = Tri ? t[1][a] - c * r : 0.5 * ((1 - r) * t[2][a] + (1 + r) * t[3][a]);
                B[6][a] = (J[3] * gr - J[1] * gs) / det;
                B[7][a] = (J[0] * gs - J[2] * gr) / det;
            }
            return det;
        }

        /// <summary>
        /// Resultant stiffness: membrane E·t/(1−ν²) and bending E·t³/12(1−ν²) plane stress, shear 5/6·G·t, drilling
        /// 10⁻³·G·t, with E times StiffnessMultiplier.
        /// </summary>
        double[,] Elasticity()
        {
            double E = Material.Em * StiffnessMultiplier, nu = Material.Poisson, t = Thickness, Gm = E / (2 * (1 + nu));
            var D = new double[9, 9];
            for (int k = 0; k < 2; k++)
            {
                double c = E * t / (1 - nu * nu) * (k == 0 ? 1 : t * t / 12);
                int o = 3 * k;
                D[o, o] = D[o + 1, o + 1] = c;
                D[o, o + 1] = D[o + 1, o] = c * nu;
                D[o + 2, o + 2] = c * (1 - nu) / 2;
            }
            D[6, 6] = D[7, 7] = 5.0 / 6 * Gm * t;
            D[8, 8] = 1e-3 * Gm * t;
            return D;
        }

        /// <summary>Flat shell stiffness (24×24) in Csys: Σ Bᵀ·D·B·det J·weight over the integration points.</summary>
        public double[,] Stiffness()
        {
            double[,] D = Elasticity();
            var k = new double[24, 24];
            var B = new double[9][];
            double[][] t = TyingRows();
            foreach (double[] g in Points())
            {
                double det = Strains(g[0], g[1], B, t) * g[2];
                for (int i = 0; i < 9; i++)
                {
                    for (int j = 0; j < 9; j++)
                    {
                        if (D[i, j] == 0) continue;
                        for (int a = 0; a < 24; a++)
                        {
                            double v = B[i][a] * D[i, j] * det;
                            if (v != 0) for (int b = 0; b < 24; b++) k[a, b] += v * B[j][b];
                        }
                    }
                }
            }
            return k;
        }

        /// <summary>Consistent nodal shares ∫N_i dA of a uniform area load.</summary>
        public double[] NodeAreas()
        {
            var n = new double[5][].Select(a => new double[4]).ToArray();
            var w = new double[4];
            foreach (double[] g in Points())
            {
                double det = Shape(g[0], g[1], n, new double[4]) * g[2];
                for (int i = 0; i < 4; i++) w[i] += n[0][i] * det;
            }
            return w;
        }

        /// <summary>
        /// Sets MembraneForce and Moment (at the centre), VonMisesStressMax (top or bottom) and NormalDisplacement
        /// from the 24 local DOFs.
        /// </summary>
        public void SetResults(double[] ul)
        {
            var B = new double[9][];
            Strains(Tri ? 1.0 / 3 : 0, Tri ? 1.0 / 3 : 0, B, TyingRows());
            double[,] D = Elasticity();
            double[] e = B.Select(b => Enumerable.Range(0, 24).Sum(a => b[a] * ul[a])).ToArray();
            double[] f = Enumerable.Range(0, 6).Select(i => Enumerable.Range(0, 6).Sum(j => D[i, j] * e[j])).ToArray();
            MembraneForce.Set(f[0], f[2], f[1]);
            Moment.Set(f[3], f[5], f[4]);
            var t = new TensorSym();
            var es = new EigenSystem2D();
            VonMisesStressMax = new[] { -1, 1 }.Max(l => { GetStressTensor(ref t, l, ref es); return t.VonMises; });
            NormalDisplacement = Node.Distinct().Average(nd => nd.u * Csys.Ez);
        }
    }
}
