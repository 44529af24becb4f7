using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using SawapanStatica;

namespace SawapanStatRhino
{
    /// <summary>
    /// Reparameterisation of a triangle mesh along a direction field: Build, RemoveOrphanVertices,
    /// set the properties, ReconstructField, Solve; then read the outputs. The field is a line
    /// field (k and -k alike); u follows KScaled[0] and v KScaled[1]; one period is 1 in (u, v).
    /// </summary>
    public class RReparam : C_Mesh<RVertex, RFacet, RHalfEdge, REdge, object>
    {
        /// <summary>Multiplies the pattern frequency (periods per model unit): higher values give denser patterns.</summary>
        public double OmegaMultiplier { get; set; } = 1.0;

        /// <summary>Scale the field to reflect divergence and convergence of lines.</summary>
        public bool ScaleField { get; set; } = true;

        /// <summary>Smoothing factor, 0 = disabled: the weight of the neighbours against a vertex's own direction.</summary>
        public double SmoothingFactor { get; set; }

        /// <summary>Smoothing modulo: the number of smoothing sweeps over the field.</summary>
        public int SmoothingModulo { get; set; } = 1;

        /// <summary>Density of the extracted net (1..20): lines per period.</summary>
        public int NetDensity { get; set; } = 1;

        const double Regular = 0.1;   // weight of the smoothness term where the scale equations say nothing
        double[] W;                   // per facet: integration factor
        int[] wedge;                  // per corner 3t+c: its parameter vertex (vertices split along cuts)
        List<RVertex> wedgeVertex;
        double[] U, Vp;               // per wedge: the parameters
        Dictionary<(int, int), List<int>> buckets;
        List<(C_vector p, int t, int i, int j)> nodes;
        Dictionary<(int, int), List<int>> nodeAt;

        /// <summary>
        /// Builds the mesh from points v, flat triangles f and per-vertex directions k (k may be
        /// null). lambda holds per-vertex integration factors (null: the triangle areas);
        /// useLambda selects integration factors for inhomogeneous meshes (else every triangle weighs 1).
        /// </summary>
        public void Build(List<C_vector> v, List<int> f, List<C_vector> k, List<double> lambda, bool useLambda)
        {
            CreateHalfEdgeDS(v, f);
            if (k != null)
                for (int i = 0; i < Vertices.Count && i < k.Count; i++)
                    if (k[i] != null) Vertices[i].D.K = new C_vector(k[i]);
            W = new double[Faces.Count];
            foreach (var t in Faces)
                W[t.Index] = !useLambda ? 1 : lambda == null ? t.Area : (lambda[t[0].Index] + lambda[t[1].Index] + lambda[t[2].Index]) / 3;
        }

        /// <summary>Removes the vertices that no triangle uses.</summary>
        public void RemoveOrphanVertices()
        {
            Vertices.RemoveAll(x => x.Out.Count == 0);
            for (int i = 0; i < Vertices.Count; i++) Vertices[i].Index = i;
        }

        /// <summary>
        /// Computes each vertex's D.K (the input projected to the tangent plane; missing ones filled
        /// smoothly from their neighbours) and D.KScaled from it and the properties.
        /// </summary>
        public void ReconstructField()
        {
            int n = Vertices.Count;
            var frames = new CCoordSystem[n];
            var known = new bool[n];
            var queue = new Queue<RVertex>();
            foreach (var x in Vertices)
            {
                frames[x.Index] = x.Frame();
                C_vector k = x.D.K, d = k - x.Normal * (k * x.Normal);
                known[x.Index] = d.Length > 1e-6 * k.Length;
                x.D.K = known[x.Index] ? d / d.Length : new C_vector(0, 0, 0);
                if (known[x.Index]) queue.Enqueue(x);
            }
            if (queue.Count == 0 && n > 0)
            {
                Vertices[0].D.K = frames[0].Ex;
                known[0] = true;
                queue.Enqueue(Vertices[0]);
            }
            var given = (bool[])known.Clone();
            while (queue.Count > 0)
                foreach (var y in Neighbours(queue.Dequeue()))
                    if (!known[y.Index])
                    {
                        known[y.Index] = true;
                        y.D.K = Average(y, frames[y.Index], 0, 1);
                        queue.Enqueue(y);
                    }
            for (int it = 0; it < n; it++)
            {
                double change = 0;
                foreach (var x in Vertices)
                {
                    if (given[x.Index]) continue;
                    C_vector d = Average(x, frames[x.Index], 0, 1);
                    change = Math.Max(change, 1 - Math.Abs(d * x.D.K));
                    x.D.K = d;
                }
                if (change < 1e-12) break;
            }
            for (int s = 0; SmoothingFactor > 0 && s < SmoothingModulo; s++)
                foreach (var x in Vertices) x.D.K = Average(x, frames[x.Index], 1, SmoothingFactor);

            double[] a = new double[n], b = new double[n];
            if (ScaleField)
            {
                // Scale factors e^a (along) and e^b (across) that make the scaled fields curl-free:
                // grad a . k_perp = curl k and grad b . k = -div k in the least-squares sense. curl and
                // div are taken over each vertex's star (not next to a singularity, where the field
                // turns too fast) and averaged onto the triangles.
                var near = new HashSet<RVertex>();
                foreach (var t in Faces)
                    if (TriIndex(t) != 0) for (int c = 0; c < 3; c++) near.Add(t[c]);
                var idx = new int[3 * Faces.Count];
                C_vector[] ga = new C_vector[idx.Length], gb = new C_vector[idx.Length];
                C_vector[] ra = new C_vector[Faces.Count], rb = new C_vector[Faces.Count];
                C_vector[] sa = new C_vector[n], sb = new C_vector[n];
                var area = new double[n];
                for (int i = 0; i < n; i++) { sa[i] = new C_vector(0, 0, 0); sb[i] = new C_vector(0, 0, 0); }
                foreach (var t in Faces)
                {
                    C_vector k = TriDir(t), n0 = t.CoordSystem.Ez, kp = C_vector.Cross(n0, k);
                    double div = 0, curl = 0;
                    for (int c = 0; c < 3; c++)
                    {
                        C_vector g = Grad(t, c), d = t[c].D.K * Math.Sign(t[c].D.K * k);
                        div += g * d;
                        curl += C_vector.Cross(g, d) * n0;
                    }
                    if (near.Contains(t[0]) || near.Contains(t[1]) || near.Contains(t[2])) div = curl = 0;
                    for (int c = 0; c < 3; c++)
                    {
                        sa[t[c].Index] += kp * (curl * t.Area);
                        sb[t[c].Index] += k * (-div * t.Area);
                        area[t[c].Index] += t.Area;
                    }
                }
                foreach (var t in Faces)
                {
                    C_vector k = TriDir(t), kp = C_vector.Cross(t.CoordSystem.Ez, k);
                    C_vector ca = new C_vector(0, 0, 0), cb = new C_vector(0, 0, 0);
                    for (int c = 0; c < 3; c++)
                    {
                        int q = 3 * t.Index + c;
                        idx[q] = t[c].Index;
                        ga[q] = Along(Grad(t, c), kp);
                        gb[q] = Along(Grad(t, c), k);
                        ca += sa[t[c].Index] / (3 * area[t[c].Index]);
                        cb += sb[t[c].Index] / (3 * area[t[c].Index]);
                    }
                    ra[t.Index] = kp * (ca * kp);
                    rb[t.Index] = k * (cb * k);
                }
                a = Lsq(Normal(n, idx, ga), idx, ga, ra, null);
                b = Lsq(Normal(n, idx, gb), idx, gb, rb, null);
                double ma = 0, mb = 0;
                for (int i = 0; i < n; i++) { ma += a[i] / n; mb += b[i] / n; }
                for (int i = 0; i < n; i++) { a[i] -= ma; b[i] -= mb; }
            }
            foreach (var x in Vertices)
            {
                x.D.KScaled[0] = x.D.K * (OmegaMultiplier * Math.Exp(a[x.Index]));
                x.D.KScaled[1] = C_vector.Cross(x.Normal, x.D.K) * (OmegaMultiplier * Math.Exp(b[x.Index]));
            }
        }

        /// <summary>
        /// Solves for the parameters (u, v) whose gradients follow KScaled[0] and KScaled[1] in the
        /// least-squares sense, cutting the mesh from each singular triangle to the border, then
        /// relaxes them for iterations steps (the targets take the solved spacing along the field).
        /// resume starts from the last solution; seedVertex gets u = v = 0.
        /// </summary>
        public void Solve(bool resume, int seedVertex, int iterations)
        {
            buckets = null;
            nodes = null;
            MakeCuts();
            MakeWedges();
            int nt = Faces.Count, nw = wedgeVertex.Count;
            var KT = new C_vector[nt]; // per facet: the oriented unit field
            var order = new Queue<RFacet>();
            RVertex seed = Vertices[Math.Max(0, Math.Min(seedVertex, Vertices.Count - 1))];
            foreach (var root in new[] { seed.Out[0].Facet }.Concat(Faces))
            {
                if (KT[root.Index] != null) continue;
                KT[root.Index] = TriDir(root);
                order.Enqueue(root);
                while (order.Count > 0)
                {
                    var t = order.Dequeue();
                    foreach (var h in Halves(t))
                    {
                        if (h.Twin == null || h.Edge.Cut || KT[h.Twin.Facet.Index] != null) continue;
                        C_vector k = TriDir(h.Twin.Facet);
                        KT[h.Twin.Facet.Index] = k * (k * KT[t.Index] < 0 ? -1 : 1);
                        order.Enqueue(h.Twin.Facet);
                    }
                }
            }
            var G = new C_vector[3 * nt];
            C_vector[] X = new C_vector[nt], Y = new C_vector[nt];
            foreach (var t in Faces)
            {
                double m0 = 0, m1 = 0;
                for (int c = 0; c < 3; c++)
                {
                    G[3 * t.Index + c] = Grad(t, c);
                    m0 += t[c].D.KScaled[0].Length / 3;
                    m1 += t[c].D.KScaled[1].Length / 3;
                }
                X[t.Index] = KT[t.Index] * m0;
                Y[t.Index] = C_vector.Cross(t.CoordSystem.Ez, KT[t.Index]) * m1;
            }
            bool warm = resume && U != null && U.Length == nw;
            var normal = Normal(nw, wedge, G);
            for (int it = 0; it <= Math.Max(0, iterations); it++)
            {
                if (it > 0)
                    foreach (var t in Faces)
                    {
                        X[t.Index] = KT[t.Index] * (Gradient(t, U) * KT[t.Index]);
                        C_vector kp = C_vector.Cross(t.CoordSystem.Ez, KT[t.Index]);
                        Y[t.Index] = kp * (Gradient(t, Vp) * kp);
                    }
                U = Lsq(normal, wedge, G, X, warm || it > 0 ? U : null);
                Vp = Lsq(normal, wedge, G, Y, warm || it > 0 ? Vp : null);
            }
            int sw = wedge[Corner(seed.Out[0])];
            double u0 = U[sw], v0 = Vp[sw];
            for (int w = 0; w < nw; w++) { U[w] -= u0; Vp[w] -= v0; }
        }

        /// <summary>The iso-curves u = j/NetDensity and v = j/NetDensity, joined across triangles.</summary>
        public List<Polyline> GetPolylines()
        {
            var ends = new List<(int, int, int, int)[]>();
            var at = new Dictionary<(int, int, int, int), C_vector>();
            var byKey = new Dictionary<(int, int, int, int), List<int>>();
            for (int fam = 0; fam < 2; fam++)
            {
                // Values within round-off of a line are put on it, so lines along vertices stay whole.
                double[] val = (fam == 0 ? U : Vp).Select(x => Math.Abs(x * NetDensity - Math.Round(x * NetDensity)) < 1e-9 ? Math.Round(x * NetDensity) / NetDensity : x).ToArray();
                // A level on a vertex counts as above it, except on the lowest value, where it counts as
                // below: so a line on the lower border is drawn like the one on the upper border.
                double min = val.Min();
                bool Above(double x, double lev) => lev == min ? x > lev : x >= lev;
                foreach (var t in Faces)
                {
                    int q = 3 * t.Index;
                    double lo = Math.Min(val[wedge[q]], Math.Min(val[wedge[q + 1]], val[wedge[q + 2]]));
                    double hi = Math.Max(val[wedge[q]], Math.Max(val[wedge[q + 1]], val[wedge[q + 2]]));
                    for (int j = (int)Math.Floor(lo * NetDensity) + (lo == min ? 0 : 1); j <= (int)Math.Floor(hi * NetDensity); j++)
                    {
                        double lev = j / (double)NetDensity;
                        var seg = new List<(int, int, int, int)>();
                        for (int c = 0; c < 3; c++)
                        {
                            int wa = wedge[q + c], wb = wedge[q + (c + 1) % 3];
                            if (Above(val[wa], lev) == Above(val[wb], lev)) continue;
                            if (wa > wb) { int s = wa; wa = wb; wb = s; }
                            var key = (wa, wb, fam, j);
                            double f = (lev - val[wa]) / (val[wb] - val[wa]);
                            at[key] = wedgeVertex[wa].P * (1 - f) + wedgeVertex[wb].P * f;
                            seg.Add(key);
                        }
                        if (seg.Count != 2) continue;
                        foreach (var key in seg)
                        {
                            if (!byKey.ContainsKey(key)) byKey[key] = new List<int>();
                            byKey[key].Add(ends.Count);
                        }
                        ends.Add(seg.ToArray());
                    }
                }
            }
            var result = new List<Polyline>();
            var used = new bool[ends.Count];
            for (int s = 0; s < ends.Count; s++)
            {
                if (used[s]) continue;
                used[s] = true;
                var chain = new List<(int, int, int, int)> { ends[s][0], ends[s][1] };
                for (int side = 0; side < 2; side++)
                {
                    while (true)
                    {
                        var key = chain[chain.Count - 1];
                        int next = byKey[key].FindIndex(x => !used[x]);
                        if (next < 0) break;
                        next = byKey[key][next];
                        used[next] = true;
                        chain.Add(ends[next][0].Equals(key) ? ends[next][1] : ends[next][0]);
                    }
                    chain.Reverse();
                }
                var pl = new Polyline();
                foreach (var key in chain)
                {
                    Point3d p = at[key].ToPoint3d();
                    if (pl.Count == 0 || pl[pl.Count - 1].DistanceTo(p) > 1e-12) pl.Add(p);
                }
                if (pl.Count > 1) result.Add(pl);
            }
            return result;
        }

        /// <summary>The mesh with (u, v) as texture coordinates; vertices are split along the cuts.</summary>
        public Mesh GetMesh()
        {
            var m = new Mesh();
            for (int w = 0; w < wedgeVertex.Count; w++)
            {
                m.Vertices.Add(wedgeVertex[w].P.ToPoint3d());
                m.TextureCoordinates.Add(U[w], Vp[w]);
            }
            for (int q = 0; q < wedge.Length; q += 3) m.Faces.AddFace(wedge[q], wedge[q + 1], wedge[q + 2]);
            m.Normals.ComputeNormals();
            return m;
        }

        /// <summary>
        /// Maps pattern segments and points given in cell units ((0,0)-(1,1) is one net cell of
        /// size 1/NetDensity in (u, v)) onto every cell of the surface, appending to segmentsOut
        /// and pointsOut. A segment is kept where both of its ends land.
        /// </summary>
        public void RMapSegments(List<PatternSegment> segmentsIn, List<PatternSegment> segmentsOut,
            List<C_vector> pointsIn, List<C_vector> pointsOut)
        {
            var all = new List<C_vector>(pointsIn);
            foreach (var s in segmentsIn) { all.Add(s.p0); all.Add(s.p1); }
            if (all.Count == 0) return;
            double x0 = double.MaxValue, x1 = double.MinValue, y0 = double.MaxValue, y1 = double.MinValue;
            foreach (var p in all) { x0 = Math.Min(x0, p.x); x1 = Math.Max(x1, p.x); y0 = Math.Min(y0, p.y); y1 = Math.Max(y1, p.y); }
            Range(out int i0, out int i1, out int j0, out int j1);
            double dn = NetDensity;
            for (int i = i0 - (int)Math.Ceiling(x1); i <= i1 - (int)Math.Floor(x0); i++)
                for (int j = j0 - (int)Math.Ceiling(y1); j <= j1 - (int)Math.Floor(y0); j++)
                {
                    foreach (var p in pointsIn)
                        foreach (var hit in Locate((i + p.x) / dn, (j + p.y) / dn)) pointsOut.Add(hit.p);
                    foreach (var s in segmentsIn)
                    {
                        var b = Locate((i + s.p1.x) / dn, (j + s.p1.y) / dn);
                        double reach = Math.Sqrt((s.p1.x - s.p0.x) * (s.p1.x - s.p0.x) + (s.p1.y - s.p0.y) * (s.p1.y - s.p0.y)) + 1;
                        foreach (var a in Locate((i + s.p0.x) / dn, (j + s.p0.y) / dn))
                        {
                            C_vector best = Nearest(b, a.p, 2 * reach * Spacing(a.t));
                            if (best != null) segmentsOut.Add(new PatternSegment(a.p, best));
                        }
                    }
                }
        }

        /// <summary>
        /// Appends one plane and one scale per net node (in GetQuadMesh's vertex order): the plane's
        /// X axis runs along u, its normal is the surface normal; the scale is the local net spacing.
        /// </summary>
        public void GetQuadVertexPlanes(List<double> scales, List<Plane> planes)
        {
            MakeNodes();
            foreach (var nd in nodes)
            {
                var t = Faces[nd.t];
                C_vector x = Gradient(t, U);
                x.Normalize();
                planes.Add(new Plane(nd.p.ToPoint3d(), x.ToVector3d(), C_vector.Cross(t.CoordSystem.Ez, x).ToVector3d()));
                scales.Add(Spacing(nd.t));
            }
        }

        /// <summary>The quad mesh of the net nodes (u, v on multiples of 1/NetDensity); cells that do not close, as at singularities, are left open.</summary>
        public Mesh GetQuadMesh()
        {
            MakeNodes();
            var m = new Mesh();
            foreach (var nd in nodes) m.Vertices.Add(nd.p.ToPoint3d());
            for (int a = 0; a < nodes.Count; a++)
            {
                var nd = nodes[a];
                double h = Spacing(nd.t);
                int b = NodeNear(nd.i + 1, nd.j, nd.p, 2 * h), c = NodeNear(nd.i + 1, nd.j + 1, nd.p, 3 * h), d = NodeNear(nd.i, nd.j + 1, nd.p, 2 * h);
                if (b >= 0 && c >= 0 && d >= 0) m.Faces.AddFace(a, b, c, d);
            }
            m.Normals.ComputeNormals();
            return m;
        }

        // The vertices joined to x by an edge (interior ones twice).
        static IEnumerable<RVertex> Neighbours(RVertex x)
        {
            foreach (var h in x.Out)
            {
                yield return h.Next.Vertex;
                yield return h.Next.Next.Vertex;
            }
        }

        static IEnumerable<RHalfEdge> Halves(RFacet t)
        {
            yield return t.H;
            yield return t.H.Next;
            yield return t.H.Next.Next;
        }

        static int Corner(RHalfEdge h)
        {
            return 3 * h.Facet.Index + (h == h.Facet.H ? 0 : h == h.Facet.H.Next ? 1 : 2);
        }

        // Adds direction d (as a line: doubled angle in the frame ex, ey) with weight w.
        static void AddLine(C_vector d, CCoordSystem f, double w, ref double sx, ref double sy)
        {
            double x = d * f.Ex, y = d * f.Ey;
            sx += w * (x * x - y * y);
            sy += w * 2 * x * y;
        }

        static C_vector FromLine(double sx, double sy, CCoordSystem f)
        {
            double a = 0.5 * Math.Atan2(sy, sx);
            return f.Ex * Math.Cos(a) + f.Ey * Math.Sin(a);
        }

        // The mean line of a vertex's own direction (weight self) and its neighbours' (weight nb).
        static C_vector Average(RVertex x, CCoordSystem f, double self, double nb)
        {
            double sx = 0, sy = 0;
            AddLine(x.D.K, f, self, ref sx, ref sy);
            foreach (var y in Neighbours(x)) AddLine(y.D.K, f, nb, ref sx, ref sy);
            return sx * sx + sy * sy > 1e-24 ? FromLine(sx, sy, f) : x.D.K.Length > 0 ? x.D.K : f.Ex;
        }

        // The facet's mean field line, pointing like its first corner's direction.
        static C_vector TriDir(RFacet t)
        {
            double sx = 0, sy = 0;
            for (int c = 0; c < 3; c++) AddLine(t[c].D.K, t.CoordSystem, 1, ref sx, ref sy);
            C_vector k = FromLine(sx, sy, t.CoordSystem);
            return k * t[0].D.K < 0 ? -k : k;
        }

        // Turns of the line field round the facet, in half turns (0: regular).
        static int TriIndex(RFacet t)
        {
            double sum = 0;
            for (int c = 0; c < 3; c++)
            {
                C_vector a = t[c].D.K, b = t[(c + 1) % 3].D.K;
                double d = 2 * (Math.Atan2(b * t.CoordSystem.Ey, b * t.CoordSystem.Ex) - Math.Atan2(a * t.CoordSystem.Ey, a * t.CoordSystem.Ex));
                sum += Math.IEEERemainder(d, 2 * Math.PI);
            }
            return (int)Math.Round(sum / (2 * Math.PI));
        }

        // Gradient of the linear function that is 1 at corner c and 0 at the others.
        static C_vector Grad(RFacet t, int c)
        {
            return t.Area > 0 ? C_vector.Cross(t.CoordSystem.Ez, t[(c + 2) % 3].P - t[(c + 1) % 3].P) / (2 * t.Area) : new C_vector(0, 0, 0);
        }

        // g's part along q, plus a small part of the rest for smoothness.
        static C_vector Along(C_vector g, C_vector q)
        {
            double s = g * q;
            return q * s + (g - q * s) * Regular;
        }

        C_vector Gradient(RFacet t, double[] val)
        {
            C_vector g = new C_vector(0, 0, 0);
            for (int c = 0; c < 3; c++) g += Grad(t, c) * val[wedge[3 * t.Index + c]];
            return g;
        }

        // The net spacing (longer of the two) in facet t.
        double Spacing(int t)
        {
            double gu = Gradient(Faces[t], U).Length, gv = Gradient(Faces[t], Vp).Length;
            return 1.0 / (NetDensity * Math.Max(1e-12, Math.Min(gu, gv)));
        }

        // Cuts the edges of each singular triangle and a shortest edge path from it to the border.
        void MakeCuts()
        {
            foreach (var e in Edges) e.Cut = false;
            var singular = Faces.Where(t => TriIndex(t) != 0).ToList();
            if (singular.Count == 0) return;
            // Shortest paths from the border (from the first singular triangle on a closed mesh), by breadth-first search.
            var from = new Dictionary<RVertex, RHalfEdge>();
            var queue = new Queue<RVertex>();
            foreach (var h in HalfEdges)
                if (h.Twin == null)
                    foreach (var x in new[] { h.Vertex, h.Next.Vertex })
                        if (!from.ContainsKey(x)) { from[x] = null; queue.Enqueue(x); }
            if (queue.Count == 0) { from[singular[0][0]] = null; queue.Enqueue(singular[0][0]); }
            while (queue.Count > 0)
            {
                var x = queue.Dequeue();
                foreach (var h in x.Out)
                    foreach (var g in new[] { h, h.Next.Next })
                    {
                        var y = g == h ? h.Next.Vertex : g.Vertex;
                        if (!from.ContainsKey(y)) { from[y] = g; queue.Enqueue(y); }
                    }
            }
            foreach (var t in singular)
            {
                foreach (var h in Halves(t)) h.Edge.Cut = true;
                for (var x = t[0]; from.TryGetValue(x, out RHalfEdge g) && g != null; x = g.Vertex == x ? g.Next.Vertex : g.Vertex)
                    g.Edge.Cut = true;
            }
        }

        // Groups the corners round each vertex into wedges that no cut separates.
        void MakeWedges()
        {
            var root = new int[3 * Faces.Count];
            for (int q = 0; q < root.Length; q++) root[q] = q;
            Func<int, int> find = null;
            find = q => root[q] == q ? q : (root[q] = find(root[q]));
            foreach (var h in HalfEdges)
                if (h.Twin != null && !h.Edge.Cut)
                {
                    root[find(Corner(h))] = find(Corner(h.Twin.Next));
                    root[find(Corner(h.Next))] = find(Corner(h.Twin));
                }
            wedge = new int[root.Length];
            wedgeVertex = new List<RVertex>();
            var id = new Dictionary<int, int>();
            foreach (var t in Faces)
                for (int c = 0; c < 3; c++)
                {
                    int r = find(3 * t.Index + c);
                    if (!id.ContainsKey(r)) { id[r] = wedgeVertex.Count; wedgeVertex.Add(t[c]); }
                    wedge[3 * t.Index + c] = id[r];
                }
        }

        // The matrix, by rows, of the normal equations of sum_t W_t |sum_c x[idx[3t+c]] g[3t+c] - r_t|^2 over n unknowns.
        Dictionary<int, double>[] Normal(int n, int[] idx, C_vector[] g)
        {
            var rows = new Dictionary<int, double>[n];
            for (int i = 0; i < n; i++) rows[i] = new Dictionary<int, double>();
            for (int t = 0; t < Faces.Count; t++)
                for (int a = 0; a < 3; a++)
                    for (int b = 0; b < 3; b++)
                    {
                        rows[idx[3 * t + a]].TryGetValue(idx[3 * t + b], out double v);
                        rows[idx[3 * t + a]][idx[3 * t + b]] = v + W[t] * (g[3 * t + a] * g[3 * t + b]);
                    }
            return rows;
        }

        // Minimises that sum for r by preconditioned conjugate gradients, rows = Normal(n, idx, g).
        double[] Lsq(Dictionary<int, double>[] rows, int[] idx, C_vector[] g, C_vector[] r, double[] start)
        {
            int n = rows.Length;
            var rhs = new double[n];
            for (int t = 0; t < Faces.Count; t++)
                for (int a = 0; a < 3; a++) rhs[idx[3 * t + a]] += W[t] * (g[3 * t + a] * r[t]);
            double[] x = start != null ? (double[])start.Clone() : new double[n], diag = new double[n];
            for (int i = 0; i < n; i++) diag[i] = rows[i].TryGetValue(i, out double dd) && dd > 0 ? dd : 1;
            ConjugateGradient.Solve((s, y) => { for (int i = 0; i < n; i++) { double d = 0; foreach (var kv in rows[i]) d += kv.Value * s[kv.Key]; y[i] = d; } }, diag, rhs, x, 1e-12, 10 * n + 100);
            return x;
        }

        void Range(out int i0, out int i1, out int j0, out int j1)
        {
            double u0 = double.MaxValue, u1 = double.MinValue, v0 = double.MaxValue, v1 = double.MinValue;
            for (int w = 0; w < U.Length; w++)
            {
                u0 = Math.Min(u0, U[w]); u1 = Math.Max(u1, U[w]); v0 = Math.Min(v0, Vp[w]); v1 = Math.Max(v1, Vp[w]);
            }
            i0 = (int)Math.Floor(u0 * NetDensity); i1 = (int)Math.Ceiling(u1 * NetDensity);
            j0 = (int)Math.Floor(v0 * NetDensity); j1 = (int)Math.Ceiling(v1 * NetDensity);
        }

        // All surface points whose parameters are (u, v), one per place (facets found by net cell).
        List<(C_vector p, int t)> Locate(double u, double v)
        {
            double dn = NetDensity;
            if (buckets == null)
            {
                buckets = new Dictionary<(int, int), List<int>>();
                for (int t = 0; t < Faces.Count; t++)
                {
                    int q = 3 * t;
                    double[] us = { U[wedge[q]], U[wedge[q + 1]], U[wedge[q + 2]] }, vs = { Vp[wedge[q]], Vp[wedge[q + 1]], Vp[wedge[q + 2]] };
                    // Widened by the round-off that GetPolylines snaps, so a facet reaching a net line covers its cell.
                    for (int i = (int)Math.Floor(Math.Min(us[0], Math.Min(us[1], us[2])) * dn - 1e-9); i <= (int)Math.Floor(Math.Max(us[0], Math.Max(us[1], us[2])) * dn + 1e-9); i++)
                        for (int j = (int)Math.Floor(Math.Min(vs[0], Math.Min(vs[1], vs[2])) * dn - 1e-9); j <= (int)Math.Floor(Math.Max(vs[0], Math.Max(vs[1], vs[2])) * dn + 1e-9); j++)
                        {
                            if (!buckets.ContainsKey((i, j))) buckets[(i, j)] = new List<int>();
                            buckets[(i, j)].Add(t);
                        }
                }
            }
            var hits = new List<(C_vector p, int t)>();
            if (!buckets.TryGetValue(((int)Math.Floor(u * dn), (int)Math.Floor(v * dn)), out List<int> ts)) return hits;
            foreach (int t in ts)
            {
                int q = 3 * t;
                double ax = U[wedge[q]], ay = Vp[wedge[q]];
                double bx = U[wedge[q + 1]] - ax, by = Vp[wedge[q + 1]] - ay, cx = U[wedge[q + 2]] - ax, cy = Vp[wedge[q + 2]] - ay;
                double det = bx * cy - by * cx;
                if (Math.Abs(det) < 1e-300) continue;
                double l1 = ((u - ax) * cy - (v - ay) * cx) / det, l2 = (bx * (v - ay) - by * (u - ax)) / det;
                if (l1 < -1e-9 || l2 < -1e-9 || l1 + l2 > 1 + 1e-9) continue;
                C_vector p = Faces[t][0].P * (1 - l1 - l2) + Faces[t][1].P * l1 + Faces[t][2].P * l2;
                if (Nearest(hits, p, 1e-9 * (1 + p.Length)) == null) hits.Add((p, t));
            }
            return hits;
        }

        static C_vector Nearest(List<(C_vector p, int t)> hits, C_vector p, double reach)
        {
            C_vector best = null;
            foreach (var h in hits)
                if ((h.p - p).Length <= reach && (best == null || (h.p - p).Length < (best - p).Length)) best = h.p;
            return best;
        }

        // The net nodes: every surface point where u and v are multiples of 1/NetDensity.
        void MakeNodes()
        {
            if (nodes != null) return;
            nodes = new List<(C_vector p, int t, int i, int j)>();
            nodeAt = new Dictionary<(int, int), List<int>>();
            Range(out int i0, out int i1, out int j0, out int j1);
            for (int i = i0; i <= i1; i++)
                for (int j = j0; j <= j1; j++)
                    foreach (var h in Locate(i / (double)NetDensity, j / (double)NetDensity))
                    {
                        if (!nodeAt.ContainsKey((i, j))) nodeAt[(i, j)] = new List<int>();
                        nodeAt[(i, j)].Add(nodes.Count);
                        nodes.Add((h.p, h.t, i, j));
                    }
        }

        int NodeNear(int i, int j, C_vector p, double reach)
        {
            int best = -1;
            if (nodeAt.TryGetValue((i, j), out List<int> list))
                foreach (int k in list)
                    if ((nodes[k].p - p).Length <= reach && (best < 0 || (nodes[k].p - p).Length < (nodes[best].p - p).Length)) best = k;
            return best;
        }
    }
}
