using System;
using System.Collections.Generic;
using System.Linq;
using SawapanStatRhino;

namespace SawapanStatica
{
    /// <summary>
    /// The 2D topology-optimisation grid: square plane-stress cells (Quads) on grid nodes (Nodes)
    /// in the world XY plane.
    /// </summary>
    public abstract class StatSystem2D : StatTopoSystem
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
            /// <summary>The larger principal stress, EigenVal1.</summary>
            PRINCIPALSTRESS = 3,
        }

        /// <summary>The nodes, keyed by id, so Values runs in id order (ids are 0..N-1).</summary>
        public SortedDictionary<int, StatNode2D> Nodes { get; } = new SortedDictionary<int, StatNode2D>();

        /// <summary>The cells, keyed by cell number; every per-cell list follows Values order.</summary>
        public SortedDictionary<int, StatPlate2DSquare> Quads { get; } = new SortedDictionary<int, StatPlate2DSquare>();

        /// <summary>Step length of a stress line.</summary>
        public double StressLineStep { get; set; }

        /// <summary>Most steps a stress line takes.</summary>
        public int StressLineMaxSteps { get; set; }

        /// <summary>Lower left corner of the grid, and its number of cells along Y.</summary>
        protected double OriginX, OriginY;
        protected int ResolutionY;

        /// <summary>Factor on the self weight of the load case now on the nodes.</summary>
        protected double SelfWeightFactor = 1;

        // There is no material input: a cell of density 1 is 1 m thick stock steel, as in the 3D twin.
        static readonly StatMaterial Mat = new StatMaterial(MATERIALTYPES.Steel, "Steel");
        static readonly double Nu = Mat.Poisson, E = Mat.Em / (1 - Nu * Nu);
        static readonly double[,] D = { { E, Nu * E, 0 }, { Nu * E, E, 0 }, { 0, 0, Mat.Em * 0.5 / (1 + Nu) } };
        static readonly double[,] KE = ElementStiffness();

        public override void Clear()
        {
            base.Clear();
            Nodes.Clear();
            Quads.Clear();
            OriginX = OriginY = 0;
            ResolutionY = 0;
        }

        /// <summary>Puts the supports, prescribed displacements and loads of the regions and current load case on the nodes.</summary>
        protected abstract void ApplySupportsAndLoads();

        /// <summary>Strain-displacement matrix (xx, yy, xy) of a square cell of side h at local (s, t) in [-1, 1]².</summary>
        static double[,] B(double s, double t, double h)
        {
            double[] xs = { -1, 1, 1, -1 }, ys = { -1, -1, 1, 1 };
            var b = new double[3, 8];
            for (int i = 0; i < 4; i++)
            {
                double dx = xs[i] * (1 + ys[i] * t) / (2 * h), dy = ys[i] * (1 + xs[i] * s) / (2 * h);
                b[0, 2 * i] = dx; b[1, 2 * i + 1] = dy; b[2, 2 * i] = dy; b[2, 2 * i + 1] = dx;
            }
            return b;
        }

        /// <summary>Q4 stiffness by 2×2 Gauss points; for a square it does not depend on the size.</summary>
        static double[,] ElementStiffness()
        {
            var k = new double[8, 8];
            double g = 1 / Math.Sqrt(3);
            foreach (double s in new[] { -g, g })
                foreach (double t in new[] { -g, g })
                {
                    var b = B(s, t, 2);
                    for (int a = 0; a < 8; a++)
                        for (int c = 0; c < 8; c++)
                            for (int i = 0; i < 3; i++)
                                for (int j = 0; j < 3; j++) k[a, c] += b[i, a] * D[i, j] * b[j, c];
                }
            return k;
        }

        static double Stiffness(double density, double p)
        {
            return Math.Max(Math.Pow(density, p), 1e-9);
        }

        static int[] Dofs(StatPlate2DSquare q)
        {
            var g = new int[8];
            for (int i = 0; i < 4; i++) { g[2 * i] = 2 * q.nd[i].id; g[2 * i + 1] = 2 * q.nd[i].id + 1; }
            return g;
        }

        /// <summary>The case after the current one, whose loads mark a compliant mechanism's output.</summary>
        int OutputCase()
        {
            if (LoadCases.Count < 2) throw Fail("A compliant mechanism needs two load cases: the current one drives it, the next one marks its output.");
            return (CurrentIndex + 1) % LoadCases.Count;
        }

        /// <summary>Puts load case lc (if any) on the nodes and returns their loads as a vector.</summary>
        double[] Loads(int lc)
        {
            if (lc >= 0) LoadCases[lc].Apply(this, false);
            var f = new double[2 * Nodes.Count];
            foreach (var nd in Nodes.Values) { f[2 * nd.id] = nd.AppliedLoad.x; f[2 * nd.id + 1] = nd.AppliedLoad.y; }
            return f;
        }

        /// <summary>Self weight (density × 9.81 × volume × DeadLoadFactor × the case's factor) per unit density, a quarter per corner, down Y.</summary>
        double Weight()
        {
            return Mat.Density * RStatSystem.Gravity * ElementSize * ElementSize * DeadLoadFactor * SelfWeightFactor / 4;
        }

        void AddSelfWeight(double[] f, double w)
        {
            foreach (var q in Quads.Values) foreach (var nd in q.nd) f[2 * nd.id + 1] -= q.Density * w;
        }

        /// <summary>
        /// Solves K u = f for stiffness density^p, the supports holding their prescribed displacements;
        /// spring (if given) adds to the diagonal. Skyline Cholesky: the nodes are numbered across the
        /// shorter side of the grid, which keeps the profile narrow.
        /// </summary>
        double[] Solve(double[] f, double p, double[] spring)
        {
            int n = f.Length;
            var fix = new bool[n];
            var d = new double[n];
            foreach (var nd in Nodes.Values)
            {
                if ((nd.SupportType & BOUNDARYCONDITIONS.NODE_X) != 0) { fix[2 * nd.id] = true; d[2 * nd.id] = nd.PrescribedDisplacement.x; }
                if ((nd.SupportType & BOUNDARYCONDITIONS.NODE_Y) != 0) { fix[2 * nd.id + 1] = true; d[2 * nd.id + 1] = nd.PrescribedDisplacement.y; }
            }
            var a = new Skyline(n, Quads.Values.Select(Dofs));
            var r = (double[])f.Clone();
            foreach (var q in Quads.Values)
            {
                var g = Dofs(q);
                double e = Stiffness(q.Density, p);
                for (int i = 0; i < 8; i++)
                    for (int j = 0; j < 8; j++)
                    {
                        if (fix[g[i]]) continue;
                        if (fix[g[j]]) r[g[i]] -= e * KE[i, j] * d[g[j]];
                        else if (g[i] >= g[j]) a.Add(g[i], g[j], e * KE[i, j]);
                    }
            }
            for (int i = 0; i < n; i++)
            {
                if (fix[i]) { a.Add(i, i, 1); r[i] = d[i]; }
                else if (spring != null) a.Add(i, i, spring[i]);
            }
            if (a.Factor() >= 0) throw Fail("The model can move freely: its supports must hold it in X and Y.");
            return a.Solve(r);
        }

        /// <summary>Stores u in the nodes, and the stresses, Von Mises stresses and MaxDeflection it gives.</summary>
        void Store(double[] u, double p)
        {
            MaxDeflection = 0;
            var count = new int[Nodes.Count];
            foreach (var nd in Nodes.Values)
            {
                nd.u = new C_vector2D(u[2 * nd.id], u[2 * nd.id + 1]);
                MaxDeflection = Math.Max(MaxDeflection, Math.Sqrt(nd.u.LengthSquared));
                nd.Stress.Zero();
            }
            var b = B(0, 0, ElementSize);
            foreach (var q in Quads.Values)
            {
                var g = Dofs(q);
                var eps = new double[3];
                var s = new double[3];
                for (int i = 0; i < 3; i++) for (int k = 0; k < 8; k++) eps[i] += b[i, k] * u[g[k]];
                double e = Stiffness(q.Density, p);
                for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) s[i] += e * D[i, j] * eps[j];
                q.Stress.Set(s[0], s[2], s[1]);
                q.VonMisesStress = q.Stress.VonMises;
                foreach (var nd in q.nd) { nd.Stress.Set(nd.Stress.xx + s[0], nd.Stress.xy + s[2], nd.Stress.yy + s[1]); count[nd.id]++; }
            }
            foreach (var nd in Nodes.Values)
                if (count[nd.id] > 0) nd.Stress.Set(nd.Stress.xx / count[nd.id], nd.Stress.xy / count[nd.id], nd.Stress.yy / count[nd.id]);
        }

        /// <summary>
        /// One FE analysis of the current load case with self weight: fills the nodes' u and Stress,
        /// the cells' Stress and VonMisesStress and MaxDeflection. adjoint solves the compliant
        /// mechanism's dummy load (the next case's loads) instead; a negative penalization means
        /// OptPenalizationFactor.
        /// </summary>
        public void SolveSystem(bool adjoint, float penalization)
        {
            double p = penalization < 0 ? OptPenalizationFactor : penalization;
            double[] f = adjoint ? Loads(OutputCase()) : null;
            double[] fc = Loads(CurrentIndex);
            if (!adjoint) { AddSelfWeight(fc, Weight()); f = fc; }
            Store(Solve(f, p, null), p);
            CloseProgress();
        }

        /// <summary>Sets each node's density from the cells around it.</summary>
        public void CalculateDensitiesAtNodes()
        {
            var sum = new double[Nodes.Count];
            var count = new int[Nodes.Count];
            foreach (var q in Quads.Values) foreach (var nd in q.nd) { sum[nd.id] += q.Density; count[nd.id]++; }
            foreach (var nd in Nodes.Values) nd.Density = count[nd.id] > 0 ? sum[nd.id] / count[nd.id] : 0;
            CloseProgress();
        }

        /// <summary>Grid column and row of the cell holding point v.</summary>
        protected (int, int) Cell(C_vector2D v)
        {
            return ((int)Math.Floor((v.x - OriginX) / ElementSize), (int)Math.Floor((v.y - OriginY) / ElementSize));
        }

        /// <summary>
        /// Each cell's neighbours within 1.5 cells, weighted 1.5 - distance; across the opposite
        /// sides of the grid where it is periodic.
        /// </summary>
        List<(int, double)>[] Neighbours(List<StatPlate2DSquare> cells)
        {
            var at = new Dictionary<(int, int), int>();
            for (int i = 0; i < cells.Count; i++) at[Cell(cells[i].CentrePoint)] = i;
            var r = new List<(int, double)>[cells.Count];
            for (int i = 0; i < cells.Count; i++)
            {
                r[i] = new List<(int, double)>();
                var (x, y) = Cell(cells[i].CentrePoint);
                for (int dx = -1; dx <= 1; dx++)
                    for (int dy = -1; dy <= 1; dy++)
                    {
                        int cx = PeriodicX ? (x + dx + ResolutionX) % ResolutionX : x + dx;
                        int cy = PeriodicY ? (y + dy + ResolutionY) % ResolutionY : y + dy;
                        if (at.TryGetValue((cx, cy), out int k)) r[i].Add((k, 1.5 - Math.Sqrt(dx * dx + dy * dy)));
                    }
            }
            return r;
        }

        /// <summary>One smoothing pass: each cell not fixed takes the weighted mean density of its neighbourhood.</summary>
        public void AverageDensities()
        {
            var cells = Quads.Values.ToList();
            var nb = Neighbours(cells);
            var x = cells.Select(c => c.Density).ToArray();
            for (int i = 0; i < cells.Count; i++)
                if (!cells[i].IsDensityFixed) cells[i].Density = nb[i].Sum(w => w.Item2 * x[w.Item1]) / nb[i].Sum(w => w.Item2);
        }

        /// <summary>
        /// Runs the given number of SIMP steps (stiffness density^OptPenalizationFactor, optimality
        /// criteria update with move limit 0.2, mean density held at OptTargetDensityPercent, cells
        /// kept at least OptMinimumAllowedDensity, fixed cells left alone), the sensitivities blended
        /// by OptDensitySmoothingStrength with their neighbourhood mean. It minimises the compliance
        /// summed over all load cases or of the current one, self weight included. A compliant
        /// mechanism instead maximises the output displacement: the current case's loads drive it, the
        /// next case's loads mark the output nodes and direction (allCases does not apply), and a
        /// spring of total stiffness 0.1 E·t spread over the loaded input and over the output dofs
        /// stands for the work piece. Ends with an analysis of the current case and the node densities.
        /// </summary>
        public void Optimization(int iterations, bool allCases, bool compliantMechanism)
        {
            var cells = Quads.Values.ToList();
            var nb = Neighbours(cells);
            double p = OptPenalizationFactor, s = OptDensitySmoothingStrength, eta = compliantMechanism ? 0.3 : 0.5;
            var cases = allCases && !compliantMechanism && LoadCases.Count > 0 ? Enumerable.Range(0, LoadCases.Count).ToList() : new List<int> { CurrentIndex };
            for (int it = 0; it < iterations; it++)
            {
                var dc = new double[cells.Count];
                foreach (int lc in cases)
                {
                    double[] f = Loads(lc), fin = (double[])f.Clone(), a = f, spring = null;
                    double w = Weight(), c1 = 2, sign = 1;
                    AddSelfWeight(f, w);
                    if (compliantMechanism)
                    {
                        a = Loads(OutputCase());
                        spring = new double[f.Length];
                        foreach (var v in new[] { fin, a })
                        {
                            double t = v.Sum(Math.Abs);
                            for (int i = 0; i < v.Length && t > 0; i++) spring[i] += 0.1 * Mat.Em * Math.Abs(v[i]) / t;
                        }
                        c1 = 1; sign = -1;
                    }
                    var u = Solve(f, p, spring);
                    var lam = compliantMechanism ? Solve(a, p, spring) : u;
                    for (int e = 0; e < cells.Count; e++)
                    {
                        var g = Dofs(cells[e]);
                        double ku = 0, fl = 0;
                        for (int i = 0; i < 8; i++)
                        {
                            double t = 0;
                            for (int j = 0; j < 8; j++) t += KE[i, j] * u[g[j]];
                            ku += lam[g[i]] * t;
                        }
                        foreach (var nd in cells[e].nd) fl -= lam[2 * nd.id + 1] * w;
                        dc[e] += sign * (c1 * fl - p * Math.Pow(cells[e].Density, p - 1) * ku);
                    }
                }
                var x = cells.Select(q => q.Density).ToArray();
                var dcf = new double[cells.Count];
                for (int e = 0; e < cells.Count; e++)
                {
                    double sw = 0, sd = 0;
                    foreach (var (k, wt) in nb[e]) { sw += wt; sd += wt * x[k] * dc[k]; }
                    dcf[e] = (1 - s) * dc[e] + s * sd / (sw * Math.Max(x[e], 1e-3));
                }
                double target = OptTargetDensityPercent * cells.Count, l1 = 0, l2 = 1e9 * dcf.Select(Math.Abs).DefaultIfEmpty(0).Max();
                var xn = (double[])x.Clone();
                for (int k = 0; k < 200 && l2 - l1 > 1e-9 * l2; k++)
                {
                    double lm = 0.5 * (l1 + l2), vol = 0;
                    for (int e = 0; e < cells.Count; e++)
                    {
                        if (!cells[e].IsDensityFixed)
                        {
                            double xe = x[e] * Math.Pow(Math.Max(0, -dcf[e]) / lm, eta);
                            xn[e] = MoveLimited(x[e], xe);
                        }
                        vol += xn[e];
                    }
                    if (vol > target) l1 = lm; else l2 = lm;
                }
                for (int e = 0; e < cells.Count; e++) cells[e].Density = xn[e];
                if (Progress != null) Progress.Advance(it + 1, iterations);
            }
            SolveSystem(false, -1f);
            CalculateDensitiesAtNodes();
        }

        /// <summary>The node at grid point (i, j) for cell size h, made and added to at if missing.</summary>
        protected StatNode2D NodeAt(Dictionary<(int, int), StatNode2D> at, int i, int j, double h)
        {
            if (!at.TryGetValue((i, j), out StatNode2D nd)) at[(i, j)] = nd = new StatNode2D(-1, new C_vector2D(OriginX + i * h, OriginY + j * h));
            return nd;
        }

        /// <summary>The cell on grid square (i, j) of size h, its four corners in order round it.</summary>
        protected StatPlate2DSquare CellAt(Dictionary<(int, int), StatNode2D> at, int i, int j, double h)
        {
            return new StatPlate2DSquare(NodeAt(at, i, j, h), NodeAt(at, i + 1, j, h), NodeAt(at, i + 1, j + 1, h), NodeAt(at, i, j + 1, h));
        }

        /// <summary>Fills Nodes and Quads, ids 0..N-1, ordered along the longer side of the grid, then across it.</summary>
        protected void Renumber(IEnumerable<StatNode2D> nodes, IEnumerable<StatPlate2DSquare> cells)
        {
            bool byX = ResolutionX >= ResolutionY;
            Func<C_vector2D, double> k1 = v => byX ? v.x : v.y, k2 = v => byX ? v.y : v.x;
            var ns = nodes.OrderBy(n => k1(n.p)).ThenBy(n => k2(n.p)).ToList();
            var qs = cells.OrderBy(q => k1(q.CentrePoint)).ThenBy(q => k2(q.CentrePoint)).ToList();
            Nodes.Clear();
            Quads.Clear();
            for (int i = 0; i < ns.Count; i++) { ns[i].id = i; Nodes.Add(i, ns[i]); }
            for (int i = 0; i < qs.Count; i++) Quads.Add(i, qs[i]);
        }

        /// <summary>Splits every cell in four with its density: ElementSize halves, ResolutionX doubles, ids stay 0..N-1.</summary>
        public void Subdivide()
        {
            double h = ElementSize / 2;
            var at = new Dictionary<(int, int), StatNode2D>();
            foreach (var nd in Nodes.Values) at[((int)Math.Round((nd.p.x - OriginX) / h), (int)Math.Round((nd.p.y - OriginY) / h))] = nd;
            var cells = new List<StatPlate2DSquare>();
            foreach (var q in Quads.Values)
            {
                var (i, j) = Cell(q.CentrePoint);
                for (int a = 0; a < 4; a++)
                {
                    var c = CellAt(at, 2 * i + a % 2, 2 * j + a / 2, h);
                    c.Density = q.Density;
                    c.IsDensityFixed = q.IsDensityFixed;
                    cells.Add(c);
                }
            }
            ElementSize = h;
            ResolutionX *= 2;
            ResolutionY *= 2;
            Renumber(at.Values, cells);
            ApplySupportsAndLoads();
        }

        /// <summary>Removes the cells whose density is below threshold, and nodes left unused; ids stay 0..N-1, node densities follow.</summary>
        public void DeleteElementsBelowThreshold(double threshold)
        {
            var cells = Quads.Values.Where(q => q.Density >= threshold).ToList();
            Renumber(cells.SelectMany(q => q.nd).Distinct(), cells);
            ApplySupportsAndLoads();
            CalculateDensitiesAtNodes();
        }
    }
}
