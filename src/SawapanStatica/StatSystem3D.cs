using System;
using System.Collections.Generic;
using System.Linq;
using SawapanStatRhino;

namespace SawapanStatica
{
    /// <summary>
    /// The 3D topology-optimisation grid: cubic cells (Cubes) on grid nodes (Nodes). Cell (i,j,k)
    /// spans Origin + [i,i+1]×[j,j+1]×[k,k+1] × ElementSize; the material is steel, its stiffness
    /// scaled by density^p (SIMP), its self weight by density.
    /// </summary>
    public abstract class StatSystem3D : StatTopoSystem
    {
        /// <summary>What a coloured result mesh is coloured by.</summary>
        public enum MESHCOLORMODE
        {
            /// <summary>Cell density.</summary>
            DENSITY = 0,
            /// <summary>Von Mises stress.</summary>
            VONMISESSTRESS = 1,
            /// <summary>Length of the displacement.</summary>
            DISPLACEMENT = 2,
            /// <summary>The largest principal stress, Values[0].</summary>
            PRINCIPALSTRESS = 3,
            /// <summary>
            /// Position: a vertex's offset from the bounding box's lowest corner divided by the box
            /// diagonal, taken as red, green and blue.
            /// </summary>
            NORMTOBOUNDINGBOXDIAG = 4,
        }

        public bool PeriodicZ { get; set; }

        /// <summary>The nodes, keyed by node number (Values runs in key order).</summary>
        public SortedDictionary<int, StatNode3D> Nodes { get; } = new SortedDictionary<int, StatNode3D>();

        /// <summary>The cells, keyed by cell number; every per-cell list follows Values order.</summary>
        public SortedDictionary<int, StatCube> Cubes { get; } = new SortedDictionary<int, StatCube>();

        /// <summary>Cells along Y and Z (ResolutionX along X), and the grid's lowest corner.</summary>
        protected int NY, NZ;
        protected C_vector Origin = new C_vector();

        /// <summary>Nodal forces of each load case, by node key, as ApplyLoadCase found them.</summary>
        protected readonly Dictionary<RStatLoadCase, Dictionary<int, C_vector>> CaseLoads = new Dictionary<RStatLoadCase, Dictionary<int, C_vector>>();

        static readonly StatMaterial Mat = new StatMaterial(MATERIALTYPES.Steel, "Steel");
        static readonly int[,] Corner = { { 0, 0, 0 }, { 1, 0, 0 }, { 1, 1, 0 }, { 0, 1, 0 }, { 0, 0, 1 }, { 1, 0, 1 }, { 1, 1, 1 }, { 0, 1, 1 } };
        static readonly double[,] D0 = Elasticity();
        static readonly double[] K0 = UnitStiffness();

        // The grid as flat arrays for the analysis (see Prepare).
        StatCube[] cs;
        StatNode3D[] ns;
        int[] nodeKey, master, dof, nbr;
        bool[] act;

        int NX => ResolutionX;
        protected int CubeKey(int i, int j, int k) => i + NX * (j + NY * k);
        protected int NodeKey(int i, int j, int k) => i + (NX + 1) * (j + (NY + 1) * k);

        /// <summary>The eight node keys of a cell, in hexahedron order.</summary>
        protected int[] CubeNodeKeys(int key)
        {
            int i = key % NX, j = key / NX % NY, k = key / (NX * NY);
            var r = new int[8];
            for (int a = 0; a < 8; a++) r[a] = NodeKey(i + Corner[a, 0], j + Corner[a, 1], k + Corner[a, 2]);
            return r;
        }

        /// <summary>Key of the cell next to cell key across face q (-x,+x,-y,+y,-z,+z), wrapped if periodic and wrap; -1 if none.</summary>
        protected int Neighbour(int key, int q, bool wrap)
        {
            int[] g = { key % NX, key / NX % NY, key / (NX * NY) }, n = { NX, NY, NZ };
            int ax = q / 2;
            g[ax] += q % 2 == 0 ? -1 : 1;
            if (wrap && (ax == 0 ? PeriodicX : ax == 1 ? PeriodicY : PeriodicZ)) g[ax] = (g[ax] + n[ax]) % n[ax];
            if (g[ax] < 0 || g[ax] >= n[ax]) return -1;
            int k = CubeKey(g[0], g[1], g[2]);
            return Cubes.ContainsKey(k) ? k : -1;
        }

        /// <summary>Adds cell (i,j,k) and the nodes it lacks.</summary>
        protected StatCube AddCube(int i, int j, int k)
        {
            double h = ElementSize;
            var c = new StatCube(Origin + new C_vector(i + 0.5, j + 0.5, k + 0.5) * h);
            Cubes[CubeKey(i, j, k)] = c;
            for (int a = 0; a < 8; a++)
            {
                int x = i + Corner[a, 0], y = j + Corner[a, 1], z = k + Corner[a, 2], nk = NodeKey(x, y, z);
                if (!Nodes.ContainsKey(nk)) Nodes[nk] = new StatNode3D(Origin + new C_vector(x, y, z) * h);
            }
            return c;
        }

        /// <summary>The cell that holds point p, or null.</summary>
        protected StatCube CubeAt(C_vector p)
        {
            if (ElementSize <= 0) return null;
            int i = (int)Math.Floor((p.x - Origin.x) / ElementSize), j = (int)Math.Floor((p.y - Origin.y) / ElementSize), k = (int)Math.Floor((p.z - Origin.z) / ElementSize);
            if (i < 0 || j < 0 || k < 0 || i >= NX || j >= NY || k >= NZ) return null;
            return Cubes.TryGetValue(CubeKey(i, j, k), out var c) ? c : null;
        }

        /// <summary>The external force on a node under load case lc: its region load plus the case's.</summary>
        protected C_vector NodeLoad(int key, StatNode3D n, RStatLoadCase lc)
        {
            C_vector f = null;
            if (lc != null && CaseLoads.TryGetValue(lc, out var d)) d.TryGetValue(key, out f);
            return n.RegionLoad + (f ?? new C_vector());
        }

        /// <summary>The mean of a cell quantity over the cells around each node, by node key.</summary>
        protected Dictionary<int, double> AverageAtNodes(Func<StatCube, double> value)
        {
            var sum = new Dictionary<int, double>();
            var count = new Dictionary<int, int>();
            foreach (var kv in Cubes)
            {
                double v = value(kv.Value);
                foreach (int nk in CubeNodeKeys(kv.Key))
                {
                    sum.TryGetValue(nk, out double s);
                    count.TryGetValue(nk, out int c);
                    sum[nk] = s + v;
                    count[nk] = c + 1;
                }
            }
            return sum.ToDictionary(kv => kv.Key, kv => kv.Value / count[kv.Key]);
        }

        /// <summary>Re-applies supports and loads after the grid changed, keeping the densities.</summary>
        protected abstract void GridChanged();

        public override void Clear()
        {
            base.Clear();
            Nodes.Clear();
            Cubes.Clear();
            CaseLoads.Clear();
            NY = NZ = 0;
        }

        /// <summary>
        /// One FE analysis of the current load case: fills the nodes' u, the cells' stresses and
        /// MaxDeflection. A negative penalization means OptPenalizationFactor.
        /// </summary>
        public void SolveSystem(float penalization)
        {
            Prepare();
            Analyse(Current, penalization < 0 ? OptPenalizationFactor : penalization, null);
            CloseProgress();
        }

        /// <summary>Sets each node's density from the cells around it.</summary>
        public void CalculateDensitiesAtNodes()
        {
            foreach (var kv in AverageAtNodes(c => c.Density)) Nodes[kv.Key].Density = kv.Value;
            CloseProgress();
        }

        /// <summary>One smoothing pass over the free cells' densities: half their own, half their neighbours' mean.</summary>
        public void AverageDensities()
        {
            Prepare();
            var d = Smooth(cs.Select(c => c.Density).ToArray(), 0.5);
            for (int e = 0; e < cs.Length; e++) if (!cs[e].IsDensityFixed) cs[e].Density = d[e];
        }

        /// <summary>
        /// Runs the given number of optimisation steps against all load cases or the current one:
        /// each step analyses, smooths the compliance sensitivities by OptDensitySmoothingStrength
        /// and updates the free densities by the optimality criteria so that the mean density is
        /// OptTargetDensityPercent. A last analysis gives the results of the final densities.
        /// </summary>
        public void Optimization(int iterations, bool allCases)
        {
            Prepare();
            var cases = LoadCases.Count > 0 && allCases ? LoadCases.ToList() : new List<RStatLoadCase> { Current };
            int n = cs.Length;
            double pen = OptPenalizationFactor, target = OptTargetDensityPercent * n;
            var rn = new double[n];
            for (int it = 0; it < iterations; it++)
            {
                var dc = new double[n];
                foreach (var lc in cases) Analyse(lc, pen, dc);
                dc = Smooth(dc, OptDensitySmoothingStrength);
                double l1 = 1e-40, l2 = 1e40;
                for (int b = 0; b < 200 && l2 > l1 * (1 + 1e-9); b++)
                {
                    double lm = Math.Sqrt(l1 * l2), sum = 0;
                    for (int e = 0; e < n; e++)
                    {
                        double r = cs[e].Density;
                        rn[e] = cs[e].IsDensityFixed ? r : MoveLimited(r, r * Math.Sqrt(Math.Max(0, -dc[e]) / lm));
                        sum += rn[e];
                    }
                    if (sum > target) l1 = lm; else l2 = lm;
                }
                for (int e = 0; e < n; e++) cs[e].Density = rn[e];
                Progress?.Advance(it + 1, iterations);
            }
            Analyse(Current, pen, null);
            CloseProgress();
        }

        /// <summary>Splits every cell in eight: ElementSize halves, ResolutionX doubles.</summary>
        public void Subdivide()
        {
            var old = Cubes.ToList();
            int nx = NX, ny = NY;
            ResolutionX *= 2;
            NY *= 2;
            NZ *= 2;
            ElementSize /= 2;
            Cubes.Clear();
            Nodes.Clear();
            foreach (var kv in old)
            {
                int i = kv.Key % nx, j = kv.Key / nx % ny, k = kv.Key / (nx * ny);
                for (int a = 0; a < 8; a++)
                {
                    var c = AddCube(2 * i + Corner[a, 0], 2 * j + Corner[a, 1], 2 * k + Corner[a, 2]);
                    c.Density = kv.Value.Density;
                    c.IsDensityFixed = kv.Value.IsDensityFixed;
                }
            }
            GridChanged();
        }

        /// <summary>Removes the cells whose density is below threshold, and nodes left unused.</summary>
        public void DeleteElementsBelowThreshold(double threshold)
        {
            foreach (int k in Cubes.Where(kv => kv.Value.Density < threshold).Select(kv => kv.Key).ToList()) Cubes.Remove(k);
            var used = new HashSet<int>(Cubes.Keys.SelectMany(CubeNodeKeys));
            foreach (int k in Nodes.Keys.Where(k => !used.Contains(k)).ToList()) Nodes.Remove(k);
            CloseProgress();
        }

        /// <summary>
        /// Flattens the grid for the analysis: nodes tied across periodic ends (master), the DOFs
        /// of each cell, the free DOFs (act) and the cells' neighbours.
        /// </summary>
        void Prepare()
        {
            cs = Cubes.Values.ToArray();
            ns = Nodes.Values.ToArray();
            nodeKey = Nodes.Keys.ToArray();
            var nIdx = new Dictionary<int, int>();
            for (int t = 0; t < ns.Length; t++) nIdx[nodeKey[t]] = t;
            master = new int[ns.Length];
            var fix = new int[ns.Length];
            for (int t = 0; t < ns.Length; t++)
            {
                int k = nodeKey[t], i = k % (NX + 1), j = k / (NX + 1) % (NY + 1), l = k / ((NX + 1) * (NY + 1));
                if (PeriodicX && i == NX) i = 0;
                if (PeriodicY && j == NY) j = 0;
                if (PeriodicZ && l == NZ) l = 0;
                master[t] = nIdx.TryGetValue(NodeKey(i, j, l), out int m) ? m : t;
                fix[master[t]] |= (int)ns[t].SupportType;
            }
            act = new bool[3 * ns.Length];
            for (int t = 0; t < ns.Length; t++)
                for (int d = 0; d < 3; d++) act[3 * t + d] = master[t] == t && (fix[t] & (1 << d)) == 0;
            var keys = Cubes.Keys.ToArray();
            var cIdx = new Dictionary<int, int>();
            for (int e = 0; e < keys.Length; e++) cIdx[keys[e]] = e;
            dof = new int[24 * cs.Length];
            nbr = new int[6 * cs.Length];
            for (int e = 0; e < cs.Length; e++)
            {
                var nk = CubeNodeKeys(keys[e]);
                for (int a = 0; a < 24; a++) dof[24 * e + a] = 3 * master[nIdx[nk[a / 3]]] + a % 3;
                for (int q = 0; q < 6; q++)
                {
                    int k = Neighbour(keys[e], q, true);
                    nbr[6 * e + q] = k < 0 ? -1 : cIdx[k];
                }
            }
        }

        /// <summary>(1 - a) × each cell's value + a × the mean of its neighbours' values.</summary>
        double[] Smooth(double[] v, double a)
        {
            var r = new double[v.Length];
            for (int e = 0; e < v.Length; e++)
            {
                double s = 0;
                int c = 0;
                for (int q = 0; q < 6; q++) if (nbr[6 * e + q] >= 0) { s += v[nbr[6 * e + q]]; c++; }
                r[e] = c > 0 ? (1 - a) * v[e] + a * s / c : v[e];
            }
            return r;
        }

        /// <summary>
        /// Solves load case lc (null: region loads and self weight alone) with stiffness ∝
        /// density^p and stores u and MaxDeflection; adds the compliance sensitivities to dc if
        /// given, else stores the stresses.
        /// </summary>
        void Analyse(RStatLoadCase lc, double p, double[] dc)
        {
            int n = cs.Length, m = 3 * ns.Length;
            if (n > 0 && ns.All(x => x.SupportType == 0)) throw Fail("The model has no supports.");
            double h = ElementSize, g = Mat.Density * RStatSystem.Gravity * h * h * h * DeadLoadFactor * (lc?.SelfWeightFactor ?? 1) / 8;
            var s = new double[n];
            var f = new double[m];
            var x = new double[m];
            for (int e = 0; e < n; e++)
            {
                s[e] = Mat.Em * h * (1e-9 + Math.Pow(cs[e].Density, p));
                for (int a = 0; a < 8; a++) f[dof[24 * e + 3 * a + 2]] -= g * cs[e].Density;
            }
            for (int t = 0; t < ns.Length; t++)
            {
                var l = NodeLoad(nodeKey[t], ns[t], lc);
                int b = 3 * master[t];
                f[b] += l.x;
                f[b + 1] += l.y;
                f[b + 2] += l.z;
                if (master[t] == t) { x[b] = ns[t].u.x; x[b + 1] = ns[t].u.y; x[b + 2] = ns[t].u.z; }
            }
            for (int i = 0; i < m; i++) if (!act[i]) f[i] = x[i] = 0;
            Pcg(f, x, s);
            MaxDeflection = 0;
            for (int t = 0; t < ns.Length; t++)
            {
                int b = 3 * master[t];
                ns[t].u = new C_vector(x[b], x[b + 1], x[b + 2]);
                MaxDeflection = Math.Max(MaxDeflection, ns[t].u.Length);
            }
            var ue = new double[24];
            var bm = Strain(0, 0, 0, h);
            for (int e = 0; e < n; e++)
            {
                for (int a = 0; a < 24; a++) ue[a] = x[dof[24 * e + a]];
                if (dc != null)
                {
                    // An optimisation step needs the sensitivities alone: the last analysis gives the stresses.
                    double w = 0, uz = 0;
                    for (int r = 0; r < 24; r++)
                    {
                        double kr = 0;
                        for (int c = 0; c < 24; c++) kr += K0[24 * r + c] * ue[c];
                        w += ue[r] * kr;
                        if (r % 3 == 2) uz += ue[r];
                    }
                    dc[e] += -p * Math.Pow(cs[e].Density, p - 1) * Mat.Em * h * w - 2 * g * uz;
                    continue;
                }
                var eps = new double[6];
                var sg = new double[6];
                for (int r = 0; r < 6; r++) for (int c = 0; c < 24; c++) eps[r] += bm[r, c] * ue[c];
                for (int r = 0; r < 6; r++) for (int c = 0; c < 6; c++) sg[r] += s[e] / h * D0[r, c] * eps[c];
                cs[e].VonMisesStress = Math.Sqrt(0.5 * ((sg[0] - sg[1]) * (sg[0] - sg[1]) + (sg[1] - sg[2]) * (sg[1] - sg[2]) + (sg[2] - sg[0]) * (sg[2] - sg[0])) + 3 * (sg[3] * sg[3] + sg[4] * sg[4] + sg[5] * sg[5]));
                cs[e].PrincipalStressSystem.Solve(sg[0], sg[1], sg[2], sg[3], sg[4], sg[5]);
            }
        }

        /// <summary>y = K x over the free DOFs, K the sum of s[e] × K0 over the cells.</summary>
        void MulK(double[] x, double[] y, double[] s)
        {
            Array.Clear(y, 0, y.Length);
            var ue = new double[24];
            for (int e = 0; e < cs.Length; e++)
            {
                for (int a = 0; a < 24; a++) ue[a] = x[dof[24 * e + a]];
                for (int r = 0; r < 24; r++)
                {
                    double v = 0;
                    for (int c = 0; c < 24; c++) v += K0[24 * r + c] * ue[c];
                    y[dof[24 * e + r]] += s[e] * v;
                }
            }
            for (int i = 0; i < y.Length; i++) if (!act[i]) y[i] = 0;
        }

        /// <summary>Jacobi-preconditioned conjugate gradients for K x = f over the free DOFs, starting from x.</summary>
        void Pcg(double[] f, double[] x, double[] s)
        {
            int m = f.Length;
            var dg = new double[m];
            for (int e = 0; e < cs.Length; e++) for (int r = 0; r < 24; r++) dg[dof[24 * e + r]] += s[e] * K0[25 * r];
            var b = new double[m];
            for (int i = 0; i < m; i++) if (act[i]) b[i] = f[i]; else dg[i] = 1;
            if (Array.TrueForAll(b, v => v == 0))
            {
                Array.Clear(x, 0, m);
                return;
            }
            ConjugateGradient.Solve((v, y) => MulK(v, y, s), dg, b, x, 1e-8, 5000);
        }

        /// <summary>The strain-displacement matrix (6×24; strains xx,yy,zz,xy,yz,zx) of a cube of edge h at local point (ξ,η,ζ).</summary>
        static double[,] Strain(double xi, double eta, double zeta, double h)
        {
            var b = new double[6, 24];
            for (int a = 0; a < 8; a++)
            {
                double sx = 2 * Corner[a, 0] - 1, sy = 2 * Corner[a, 1] - 1, sz = 2 * Corner[a, 2] - 1;
                double dx = sx * (1 + eta * sy) * (1 + zeta * sz) / (4 * h), dy = sy * (1 + xi * sx) * (1 + zeta * sz) / (4 * h), dz = sz * (1 + xi * sx) * (1 + eta * sy) / (4 * h);
                b[0, 3 * a] = b[3, 3 * a + 1] = b[5, 3 * a + 2] = dx;
                b[1, 3 * a + 1] = b[3, 3 * a] = b[4, 3 * a + 2] = dy;
                b[2, 3 * a + 2] = b[4, 3 * a + 1] = b[5, 3 * a] = dz;
            }
            return b;
        }

        /// <summary>The isotropic elasticity matrix for E = 1 and the material's Poisson ratio.</summary>
        static double[,] Elasticity()
        {
            double nu = Mat.Poisson, l = nu / ((1 + nu) * (1 - 2 * nu)), mu = 0.5 / (1 + nu);
            var d = new double[6, 6];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++) d[i, j] = l;
                d[i, i] += 2 * mu;
                d[i + 3, i + 3] = mu;
            }
            return d;
        }

        /// <summary>Stiffness of the unit cube for E = 1 (2×2×2 Gauss points), row by row; a cube of edge h and modulus E has E h times it.</summary>
        static double[] UnitStiffness()
        {
            var k = new double[576];
            double gp = 1 / Math.Sqrt(3);
            for (int q = 0; q < 8; q++)
            {
                var b = Strain(gp * (2 * Corner[q, 0] - 1), gp * (2 * Corner[q, 1] - 1), gp * (2 * Corner[q, 2] - 1), 1);
                for (int r = 0; r < 24; r++)
                    for (int c = 0; c < 24; c++)
                        for (int i = 0; i < 6; i++)
                            for (int j = 0; j < 6; j++) k[24 * r + c] += b[i, r] * D0[i, j] * b[j, c] / 8;
            }
            return k;
        }
    }
}
