using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using SawapanStatica;

namespace SawapanStatRhino
{
    /// <summary>
    /// The frame and shell model as the components use it: built by PreSystemModel.Proccess,
    /// solved in place by SolveSystem or Optimization for the load case CurrentLoadCase, and
    /// drawn as Rhino meshes and lines. Linear statics with 6 DOFs per node (ux, uy, uz, rx, ry, rz
    /// at 6·id), solved by a skyline Cholesky factorisation over the free DOFs.
    /// </summary>
    public partial class RStatSystem : StatSystem
    {
        public const double Gravity = 9.81;

        public List<RStatLoadCase> LoadCases = new List<RStatLoadCase>();

        /// <summary>Index into LoadCases of the case that SolveSystem uses.</summary>
        public int CurrentLoadCase;

        /// <summary>Distance within which a point counts as on a region's boundary (set by Proccess).</summary>
        internal double Tolerance = 1e-4;

        int[] eq;
        Skyline K;
        readonly List<double[,]> beamK = new List<double[,]>(), quadK = new List<double[,]>();
        ProgressWindow progress;
        double beamPenaltyUsed = 1, quadPenaltyUsed = 1; // the P of each kind's last optimisation

        /// <summary>Solves the linear static system for CurrentLoadCase and fills all results.</summary>
        public void SolveSystem()
        {
            Factorize();
            Results(Displacements(Current));
        }

        /// <summary>The load case CurrentLoadCase, null when there is none (the model's own loads and full self weight).</summary>
        RStatLoadCase Current { get { return CurrentLoadCase >= 0 && CurrentLoadCase < LoadCases.Count ? LoadCases[CurrentLoadCase] : null; } }

        /// <summary>
        /// Size optimisation of the beams and quads by optimality criteria: each step solves the current (or every)
        /// load case and moves each beam's (for beamIterations steps) and quad's (quadIterations) density x
        /// (StiffnessMultiplier = x^penalty) towards stiffness, keeping the volume at the target (a fraction) of the
        /// full one; then a final solve.
        /// </summary>
        public void Optimization(int quadIterations, int beamIterations, bool allLoadCases, double beamTarget, double quadTarget, double beamPenalty, double quadPenalty)
        {
            try
            {
                var cases = allLoadCases && LoadCases.Count > 0 ? LoadCases : new List<RStatLoadCase> { Current };
                int steps = Math.Max(beamIterations, quadIterations);
                for (int it = 0; it < steps; it++)
                {
                    Factorize();
                    var ebeam = new double[Beams.Count];
                    var equad = new double[Quads.Count];
                    foreach (RStatLoadCase lc in cases)
                    {
                        double[] u = Displacements(lc);
                        for (int j = 0; j < Beams.Count; j++) ebeam[j] += Energy(beamK[j], BeamDofs(Beams[j], u));
                        for (int j = 0; j < Quads.Count; j++) equad[j] += Energy(quadK[j], QuadDofs(Quads[j], u));
                    }
                    if (it < beamIterations)
                    {
                        double[] m = Update(Beams.Select(b => b.StiffnessMultiplier), Beams.Select(b => b.CrossSection.Area * b.Length).ToArray(), ebeam, beamTarget, beamPenalty);
                        for (int j = 0; j < Beams.Count; j++) Beams[j].StiffnessMultiplier = m[j];
                        beamPenaltyUsed = beamPenalty;
                    }
                    if (it < quadIterations)
                    {
                        double[] m = Update(Quads.Select(q => q.StiffnessMultiplier), Quads.Select(q => q.Area * q.Thickness).ToArray(), equad, quadTarget, quadPenalty);
                        for (int j = 0; j < Quads.Count; j++) Quads[j].StiffnessMultiplier = m[j];
                        quadPenaltyUsed = quadPenalty;
                    }
                    if (progress != null) progress.Advance(it + 1, steps);
                }
                SolveSystem();
            }
            finally
            {
                if (progress != null) progress.Close();
                progress = null;
            }
        }

        /// <summary>Opens the progress window that Optimization advances and closes.</summary>
        public void LaunhProgressWindow()
        {
            if (progress != null) progress.Close();
            progress = new ProgressWindow("FE optimisation");
        }

        /// <summary>
        /// The shells as a mesh with unshared corners, displaced by deflectionScale × u and coloured through the legend
        /// by mode: displacements at the nodes, stresses at the layer plane (-1 bottom … +1 top), bending and the
        /// multiplier per quad. With showThickness each quad is a slab of its thickness (bottom, top and sides).
        /// </summary>
        public Mesh GetColoredMesh(double deflectionScale, MESHCOLORMODE mode, double plane, RLegendData legend, bool showThickness)
        {
            var m = new Mesh();
            var values = new List<double>();
            var t = new TensorSym();
            var es = new EigenSystem2D();
            foreach (StatShellQuad q in Quads)
            {
                StatNode[] c = q.Node.Distinct().ToArray();
                q.GetStressTensor(ref t, plane, ref es);
                double v = mode == MESHCOLORMODE.VONMISES_STRESS ? t.VonMises : mode == MESHCOLORMODE.PRINCIPAL_STRESS_1 ? es.Values[0] : mode == MESHCOLORMODE.PRINCIPAL_STRESS_2 ? es.Values[1]
                    : mode == MESHCOLORMODE.BENDING_MOMENT ? Math.Sqrt(Math.Pow(q.Moment.EigenVal1, 2) + Math.Pow(q.Moment.EigenVal2, 2)) : q.StiffnessMultiplier;
                int v0 = m.Vertices.Count, k = c.Length;
                foreach (double side in showThickness ? new[] { -0.5, 0.5 } : new[] { 0.0 })
                {
                    foreach (StatNode n in c)
                    {
                        m.Vertices.Add((n.p + n.u * deflectionScale + q.Csys.Ez * (side * q.Thickness)).ToPoint3d());
                        C_vector u = n.u;
                        values.Add(mode == MESHCOLORMODE.VECTORLENGTH ? u.Length : mode <= MESHCOLORMODE.DISPLACEMENT_Z ? u[(int)mode - 1] : v);
                    }
                }
                int[] f = Enumerable.Range(v0, k).ToArray();
                if (showThickness)
                {
                    for (int i = 0; i < k; i++) m.Faces.AddFace(f[i], f[(i + 1) % k], f[(i + 1) % k] + k, f[i] + k);
                    AddFace(m, f.Reverse().ToArray());
                    f = f.Select(i => i + k).ToArray();
                }
                AddFace(m, f);
            }
            legend.Fit(values);
            foreach (double v in values) m.VertexColors.Add(legend.GetColor(v));
            return m;
        }

        static void AddFace(Mesh m, int[] f)
        {
            if (f.Length == 3) m.Faces.AddFace(f[0], f[1], f[2]);
            else m.Faces.AddFace(f[0], f[1], f[2], f[3]);
        }

        /// <summary>
        /// Section solids of the beams, each swept along its deflected axis in steps of about subdivisionLength,
        /// enlarged by 1 + inflation (and by √StiffnessMultiplier with optScale), coloured by mode through the
        /// legend; curves receives the deflected, subdivided axes.
        /// </summary>
        public Mesh GetBeamDetailedMeshes(ref List<Polyline> curves, double deflectionScale, double inflation, double subdivisionLength, FRAMECOLORMODE mode, bool optScale, RLegendData legend)
        {
            var m = new Mesh();
            var values = new List<double>();
            foreach (StatBeam b in Beams)
            {
                int n = subdivisionLength > 0 ? Math.Max(1, (int)Math.Ceiling(b.Length / subdivisionLength)) : 1;
                var axis = new Polyline();
                AddBeamMesh(m, b, n, deflectionScale, (1 + inflation) * (optScale ? Math.Sqrt(b.StiffnessMultiplier) : 1), axis, values, mode);
                curves.Add(axis);
            }
            legend.Fit(values);
            foreach (double v in values) m.VertexColors.Add(legend.GetColor(v));
            return m;
        }

        /// <summary>Uncoloured section solids of the beams, displaced by deflectionScale × u.</summary>
        public Mesh GetBeamMeshes(double deflectionScale)
        {
            var m = new Mesh();
            foreach (StatBeam b in Beams) AddBeamMesh(m, b, 1, deflectionScale, 1, null, null, 0);
            return m;
        }

        /// <summary>Appends one straight line per beam between its displaced end nodes.</summary>
        public void GetBeamDeflectedAxes(List<Line> curves, double deflectionScale)
        {
            foreach (StatBeam b in Beams)
            {
                curves.Add(new Line((b.Node0.p + b.Node0.u * deflectionScale).ToPoint3d(), (b.Node1.p + b.Node1.u * deflectionScale).ToPoint3d()));
            }
        }

        /// <summary>The node nearest to p, null when there are none.</summary>
        internal StatNode NearestNode(C_vector p)
        {
            return Nodes.OrderBy(n => (n.p - p).LengthSquared).FirstOrDefault();
        }

        /// <summary>Undeformed point at the fraction t along the beam.</summary>
        internal static Point3d PointOn(StatBeam b, double t)
        {
            return (b.Node0.p + (b.Node1.p - b.Node0.p) * t).ToPoint3d();
        }

        /// <summary>
        /// Adds a point load (to the nearest node) or a load region's node load (to the nodes inside), line load
        /// (to the beams whose middle is inside) and area and normal loads (to the quads whose centre is inside) into
        /// f (by node id), q (by beam index), a and an (by quad index); other objects are skipped.
        /// </summary>
        internal void ApplyLoad(object load, C_vector[] f, C_vector[] q, C_vector[] a, double[] an)
        {
            var pl = load as FEPointLoad;
            var rl = load as FERegionLoad;
            StatNode near = pl == null ? null : NearestNode(pl.P.ToCVector());
            if (near != null) f[near.id] += pl.Load.ToCVector();
            if (rl == null) return;
            for (int i = 0; i < Nodes.Count; i++)
            {
                if (rl.Contains(Nodes[i].p.ToPoint3d(), Tolerance)) f[i] += rl.NodeLoad.ToCVector();
            }
            for (int j = 0; j < Beams.Count; j++)
            {
                if (rl.Contains(PointOn(Beams[j], 0.5), Tolerance)) q[j] += rl.LineLoad.ToCVector();
            }
            for (int j = 0; j < Quads.Count; j++)
            {
                if (!rl.Contains(Quads[j].Centre.ToPoint3d(), Tolerance)) continue;
                a[j] += rl.AreaLoad.ToCVector();
                an[j] += rl.AreaNormalLoad;
            }
        }

        /// <summary>
        /// Numbers the free DOFs, assembles the stiffness of the beams and quads into the skyline and factorises it; throws
        /// when the model can move freely (a mechanism or too few supports), leaving zero results.
        /// </summary>
        void Factorize()
        {
            for (int i = 0; i < Nodes.Count; i++) Nodes[i].id = i;
            eq = new int[6 * Nodes.Count];
            int neq = 0;
            foreach (StatNode n in Nodes)
            {
                for (int c = 0; c < 6; c++) eq[6 * n.id + c] = ((int)n.SupportType >> c & 1) != 0 ? -1 : neq++;
            }
            K = new Skyline(neq, Beams.Select(b => new[] { b.Node0, b.Node1 }).Concat(Quads.Select(q => q.Node))
                .Select(e => e.SelectMany(n => Enumerable.Range(6 * n.id, 6)).Select(d => eq[d]).ToArray()));
            beamK.Clear();
            foreach (StatBeam b in Beams)
            {
                double[,] k = BeamStiffness(b);
                beamK.Add(k);
                AddElement(new[] { b.Node0, b.Node1 }, k);
            }
            quadK.Clear();
            foreach (StatShellQuad q in Quads)
            {
                double[,] k = Rotate(q.Stiffness(), q.Csys);
                quadK.Add(k);
                AddElement(q.Node, k);
            }
            int bad = K.Factor();
            if (bad < 0) return;
            foreach (StatBeam b in Beams) b.TotalLoad = new C_vector();
            Results(new double[eq.Length]);
            int dof = Array.IndexOf(eq, bad);
            throw new InvalidOperationException("The model is not stable: node " + dof / 6 + " can move freely in DOF " + dof % 6 + " (check the supports and connections).");
        }

        /// <summary>Adds an element matrix over the 6 DOFs of each of its nodes into the skyline.</summary>
        void AddElement(StatNode[] nodes, double[,] k)
        {
            for (int a = 0; a < k.GetLength(0); a++)
            {
                int i = eq[6 * nodes[a / 6].id + a % 6];
                for (int b = 0; b < k.GetLength(1) && i >= 0; b++)
                {
                    int j = eq[6 * nodes[b / 6].id + b % 6];
                    if (j >= 0 && j <= i) K.Add(i, j, k[a, b]);
                }
            }
        }

        /// <summary>
        /// The load vector of a case (the model loads, the case's loads and the self weight × DeadLoadFactor × the case's
        /// SelfWeightFactor × the density StiffnessMultiplier^(1/P), beam line loads and quad area loads as consistent nodal loads) solved
        /// into displacements by DOF; sets TotalLoad.
        /// </summary>
        double[] Displacements(RStatLoadCase lc)
        {
            C_vector[] f = Nodes.Select(n => n.Load).ToArray(), q = Beams.Select(b => b.AppliedLoad).ToArray(), a = Quads.Select(s => s.AppliedAreaLoad).ToArray();
            double[] an = Quads.Select(s => s.NormalAreaLoad).ToArray();
            if (lc != null) foreach (object l in lc.Loads) ApplyLoad(l, f, q, a, an);
            double sw = -Gravity * DeadLoadFactor * (lc == null ? 1 : lc.SelfWeightFactor);
            var F = new double[eq.Length];
            for (int i = 0; i < Nodes.Count; i++) Add(F, 6 * i, f[i]);
            for (int j = 0; j < Beams.Count; j++)
            {
                StatBeam b = Beams[j];
                b.TotalLoad = q[j] + new C_vector(0, 0, sw * b.CrossSection.MassPerLength * Density(b));
                double[] fe = BeamLoads(b);
                for (int k = 0; k < 12; k++) F[6 * (k < 6 ? b.Node0.id : b.Node1.id) + k % 6] += fe[k];
            }
            for (int j = 0; j < Quads.Count; j++)
            {
                StatShellQuad s = Quads[j];
                C_vector p = a[j] + s.Csys.Ez * an[j] + new C_vector(0, 0, sw * s.Material.Density * s.Thickness * Density(s));
                double[] w = s.NodeAreas();
                for (int k = 0; k < 4; k++) Add(F, 6 * s.Node[k].id, p * w[k]);
            }
            var rhs = new double[eq.Count(e => e >= 0)];
            for (int d = 0; d < eq.Length; d++) if (eq[d] >= 0) rhs[eq[d]] = F[d];
            double[] x = K.Solve(rhs);
            return eq.Select(e => e >= 0 ? x[e] : 0).ToArray();
        }

        /// <summary>
        /// Node displacements and rotations, beam end forces (global, on the beam), MaxStress, quad resultants and stresses,
        /// MaximumDisplacement and TotalWeight (9.81·ρ·volume·density, the density StiffnessMultiplier^(1/P) of the last
        /// optimisation: it scales a beam's area and a quad's material).
        /// </summary>
        void Results(double[] u)
        {
            MaximumDisplacement = 0;
            foreach (StatNode n in Nodes)
            {
                n.u = new C_vector(u[6 * n.id], u[6 * n.id + 1], u[6 * n.id + 2]);
                n.r = new C_vector(u[6 * n.id + 3], u[6 * n.id + 4], u[6 * n.id + 5]);
                MaximumDisplacement = Math.Max(MaximumDisplacement, n.u.Length);
            }
            TotalWeight = 0;
            for (int j = 0; j < Beams.Count; j++)
            {
                StatBeam b = Beams[j];
                double[] fe = BeamLoads(b), r = Multiply(beamK[j], BeamDofs(b, u));
                for (int k = 0; k < 12; k++) r[k] -= fe[k];
                b.ForceAtNode0 = new C_vector(r[0], r[1], r[2]);
                b.MomentAt0 = new C_vector(r[3], r[4], r[5]);
                b.ForceAtNode1 = new C_vector(r[6], r[7], r[8]);
                b.MomentAt1 = new C_vector(r[9], r[10], r[11]);
                CCoordSystem axes = b.Axes();
                b.MaxStress = Enumerable.Range(0, 11).Max(i => Value(b, axes, i / 10.0, FRAMECOLORMODE.MAX_STRESS));
                TotalWeight += Gravity * b.CrossSection.MassPerLength * b.Length * Density(b);
            }
            foreach (StatShellQuad q in Quads)
            {
                C_vector[] R = { q.Csys.Ex, q.Csys.Ey, q.Csys.Ez };
                double[] ug = QuadDofs(q, u);
                q.SetResults(Enumerable.Range(0, 24).Select(i => Enumerable.Range(0, 3).Sum(c => R[i % 3][c] * ug[i / 3 * 3 + c])).ToArray());
                TotalWeight += Gravity * q.Material.Density * q.Area * q.Thickness * Density(q);
            }
        }

        /// <summary>The density of a beam or quad, which scales its mass: StiffnessMultiplier^(1/P), P of its kind's last optimisation.</summary>
        double Density(StatBeam b) => Math.Pow(b.StiffnessMultiplier, 1 / beamPenaltyUsed);

        double Density(StatShellQuad q) => Math.Pow(q.StiffnessMultiplier, 1 / quadPenaltyUsed);

        /// <summary>Global 12×12 stiffness of a beam: E, G, A, Iyy, Izz, Jxx times its StiffnessMultiplier, section z along Axes().Ez.</summary>
        static double[,] BeamStiffness(StatBeam b)
        {
            StatCrossSection cs = b.CrossSection;
            double L = b.Length, E = cs.Material.Em * b.StiffnessMultiplier, G = cs.Material.Gm * b.StiffnessMultiplier;
            var k = new double[12, 12];
            foreach (var s in new[] { Tuple.Create(0, E * cs.Area), Tuple.Create(3, G * cs.Jxx) })
            {
                int a = s.Item1;
                double v = s.Item2 / L;
                k[a, a] += v; k[a + 6, a + 6] += v; k[a, a + 6] -= v; k[a + 6, a] -= v;
            }
            Bend(k, 1, 5, E * cs.Izz, L, 1);
            Bend(k, 2, 4, E * cs.Iyy, L, -1);
            return Rotate(k, b.Axes());
        }

        /// <summary>A matrix over local DOF triples (components along ax's Ex, Ey, Ez) turned to global axes.</summary>
        static double[,] Rotate(double[,] k, CCoordSystem ax)
        {
            C_vector[] R = { ax.Ex, ax.Ey, ax.Ez };
            int n = k.GetLength(0);
            var g = new double[n, n];
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    for (int p = 0; p < 3; p++)
                    {
                        for (int q = 0; q < 3; q++) g[i, j] += R[p][i % 3] * k[i / 3 * 3 + p, j / 3 * 3 + q] * R[q][j % 3];
                    }
                }
            }
            return g;
        }

        static readonly double[,] Hermite = { { 12, 6, -12, 6 }, { 6, 4, -6, 2 }, { -12, -6, 12, -6 }, { 6, 2, -6, 4 } };

        /// <summary>Bending stiffness EI in the plane of translation d and rotation r; s = -1 where the rotation is -dw/dx.</summary>
        static void Bend(double[,] k, int d, int r, double ei, double L, int s)
        {
            int[] idx = { d, r, d + 6, r + 6 };
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    int nr = (i & 1) + (j & 1);
                    k[idx[i], idx[j]] += Hermite[i, j] * ei / Math.Pow(L, 3 - nr) * (nr == 1 ? s : 1);
                }
            }
        }

        /// <summary>Consistent nodal forces and moments (global, 12) of the beam's uniform TotalLoad.</summary>
        static double[] BeamLoads(StatBeam b)
        {
            CCoordSystem ax = b.Axes();
            C_vector q = b.TotalLoad;
            double L = b.Length;
            C_vector f = q * (L / 2), m = (ax.Ez * (q * ax.Ey) - ax.Ey * (q * ax.Ez)) * (L * L / 12);
            return new[] { f.x, f.y, f.z, m.x, m.y, m.z, f.x, f.y, f.z, -m.x, -m.y, -m.z };
        }

        /// <summary>
        /// The coloured quantity at the fraction t along a beam: displacements from the cubic shape between the end
        /// nodes, section forces from the end forces and the line load, MAX_STRESS by StatCrossSection.Stress / StiffnessMultiplier.
        /// </summary>
        static double Value(StatBeam b, CCoordSystem ax, double t, FRAMECOLORMODE mode)
        {
            C_vector d = Deflection(b, ax, t), x = ax.Ex * (t * b.Length);
            C_vector S = -(b.ForceAtNode0 + b.TotalLoad * (t * b.Length));
            C_vector M = C_vector.Cross(x, b.ForceAtNode0) + C_vector.Cross(x, b.TotalLoad) * (t * b.Length / 2) - b.MomentAt0;
            switch (mode)
            {
                case FRAMECOLORMODE.VECTORLENGTH: return d.Length;
                case FRAMECOLORMODE.DISPLACEMENT_X: return d.x;
                case FRAMECOLORMODE.DISPLACEMENT_Y: return d.y;
                case FRAMECOLORMODE.DISPLACEMENT_Z: return d.z;
                case FRAMECOLORMODE.AXIAL_FORCE: return S * ax.Ex;
                case FRAMECOLORMODE.SHEAR_FORCE: return (S - ax.Ex * (S * ax.Ex)).Length;
                case FRAMECOLORMODE.BENDING_MOMENT: return (M - ax.Ex * (M * ax.Ex)).Length;
                case FRAMECOLORMODE.TORSION_MOMENT: return M * ax.Ex;
                case FRAMECOLORMODE.MAX_STRESS: return b.CrossSection.Stress(S * ax.Ex, M * ax.Ey, M * ax.Ez) / b.StiffnessMultiplier;
                default: return b.StiffnessMultiplier;
            }
        }

        /// <summary>Displacement at the fraction t along a beam: linear along the axis, cubic (Hermite) across it.</summary>
        static C_vector Deflection(StatBeam b, CCoordSystem ax, double t)
        {
            double L = b.Length, n1 = 1 - 3 * t * t + 2 * t * t * t, n2 = (t - 2 * t * t + t * t * t) * L, n3 = 3 * t * t - 2 * t * t * t, n4 = (t * t * t - t * t) * L;
            C_vector u0 = b.Node0.u, u1 = b.Node1.u, r0 = b.Node0.r, r1 = b.Node1.r;
            return ax.Ex * ((1 - t) * (u0 * ax.Ex) + t * (u1 * ax.Ex))
                + ax.Ey * (n1 * (u0 * ax.Ey) + n2 * (r0 * ax.Ez) + n3 * (u1 * ax.Ey) + n4 * (r1 * ax.Ez))
                + ax.Ez * (n1 * (u0 * ax.Ez) - n2 * (r0 * ax.Ey) + n3 * (u1 * ax.Ez) - n4 * (r1 * ax.Ey));
        }

        /// <summary>
        /// Appends the section outline of a beam swept through n + 1 stations along its deflected axis (quads between
        /// the rings); the station points go to axis and, with values, the coloured quantity once per ring vertex.
        /// </summary>
        static void AddBeamMesh(Mesh m, StatBeam b, int n, double def, double scale, Polyline axis, List<double> values, FRAMECOLORMODE mode)
        {
            CCoordSystem ax = b.Axes();
            List<double[]> outline = Outline(b.CrossSection, scale);
            int k = outline.Count, v0 = m.Vertices.Count;
            for (int j = 0; j <= n; j++)
            {
                double t = (double)j / n;
                C_vector p = b.Node0.p + ax.Ex * (t * b.Length) + Deflection(b, ax, t) * def;
                if (axis != null) axis.Add(p.ToPoint3d());
                double v = values == null ? 0 : Value(b, ax, t, mode);
                foreach (double[] yz in outline)
                {
                    m.Vertices.Add((p + ax.Ey * yz[0] + ax.Ez * yz[1]).ToPoint3d());
                    if (values != null) values.Add(v);
                }
                for (int i = 0; i < k && j > 0; i++)
                {
                    int a = v0 + (j - 1) * k + i, c = v0 + (j - 1) * k + (i + 1) % k;
                    m.Faces.AddFace(a, c, c + k, a + k);
                }
            }
        }

        /// <summary>Outer outline (y, z) of a section scaled by s: a polygon of Segments sides for circles, the I shape, else the Width × Height rectangle.</summary>
        static List<double[]> Outline(StatCrossSection cs, double s)
        {
            double w = cs.Width * s / 2, h = cs.Height * s / 2, f = h - cs.T1 * s, t = cs.T2 * s / 2;
            var o = new List<double[]>();
            if (cs.Type == CROSSSECTIONS.CircHollow || cs.Type == CROSSSECTIONS.CircSolid)
            {
                int n = Math.Max(3, cs.Segments);
                for (int i = 0; i < n; i++) o.Add(new[] { w * Math.Cos(2 * Math.PI * i / n), w * Math.Sin(2 * Math.PI * i / n) });
            }
            else if (cs.Type == CROSSSECTIONS.I)
            {
                double[] y = { -w, w, w, t, t, w, w, -w, -w, -t, -t, -w }, z = { -h, -h, -f, -f, f, f, h, h, f, f, -f, -f };
                for (int i = 0; i < 12; i++) o.Add(new[] { y[i], z[i] });
            }
            else
            {
                o.AddRange(new[] { new[] { -w, -h }, new[] { w, -h }, new[] { w, h }, new[] { -w, h } });
            }
            return o;
        }

        /// <summary>
        /// Optimality-criteria step from the multipliers x^p: x_new = x·√(p·energy/x / (λ·V)) within ±0.2 and [0.01, 1],
        /// λ found by bisection so that Σ x_new·V = target·Σ V; returns the new multipliers x_new^p.
        /// </summary>
        static double[] Update(IEnumerable<double> multipliers, double[] V, double[] energy, double target, double p)
        {
            double[] x = multipliers.Select(m => Math.Pow(m, 1 / p)).ToArray();
            double lo = 1e-40, hi = 1e40, goal = target * V.Sum();
            double[] xn = x;
            for (int it = 0; it < 200 && hi > lo * (1 + 1e-9); it++)
            {
                double mid = Math.Sqrt(lo * hi);
                xn = x.Select((xi, j) => Math.Max(Math.Max(0.01, xi - 0.2), Math.Min(Math.Min(1, xi + 0.2), xi * Math.Sqrt(p * energy[j] / xi / (mid * V[j]))))).ToArray();
                if (xn.Select((xi, j) => xi * V[j]).Sum() > goal) lo = mid;
                else hi = mid;
            }
            return xn.Select(v => Math.Pow(v, p)).ToArray();
        }

        static double Energy(double[,] k, double[] ue)
        {
            double[] ku = Multiply(k, ue);
            return Enumerable.Range(0, ue.Length).Sum(i => ue[i] * ku[i]);
        }

        static double[] QuadDofs(StatShellQuad q, double[] u)
        {
            return Enumerable.Range(0, 24).Select(k => u[6 * q.Node[k / 6].id + k % 6]).ToArray();
        }

        static double[] BeamDofs(StatBeam b, double[] u)
        {
            return Enumerable.Range(0, 12).Select(k => u[6 * (k < 6 ? b.Node0.id : b.Node1.id) + k % 6]).ToArray();
        }

        static double[] Multiply(double[,] k, double[] v)
        {
            return Enumerable.Range(0, v.Length).Select(i => Enumerable.Range(0, v.Length).Sum(j => k[i, j] * v[j])).ToArray();
        }

        static void Add(double[] F, int at, C_vector v)
        {
            F[at] += v.x;
            F[at + 1] += v.y;
            F[at + 2] += v.z;
        }
    }
}
