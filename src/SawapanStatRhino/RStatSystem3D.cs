using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry;
using SawapanStatica;

namespace SawapanStatRhino
{
    /// <summary>
    /// The 3D topology model in Rhino terms: built from polysurface regions, with results as
    /// meshes and curves.
    /// </summary>
    public class RStatSystem3D : StatSystem3D
    {
        // Outward quads of a cell's faces -x,+x,-y,+y,-z,+z, as hexahedron corners.
        static readonly int[,] Face = { { 0, 4, 7, 3 }, { 1, 2, 6, 5 }, { 0, 1, 5, 4 }, { 3, 7, 6, 2 }, { 0, 3, 2, 1 }, { 4, 5, 6, 7 } };

        /// <summary>The design domain: solid boundaries and voids.</summary>
        public List<RStatBoundary3D> Boundaries { get; } = new List<RStatBoundary3D>();

        /// <summary>Density, load and support regions, applied by UpdatePropertiesFromRegions.</summary>
        public List<RstatRegion3D> Regions { get; } = new List<RstatRegion3D>();

        /// <summary>Adds a boundary to Boundaries, any other region to Regions.</summary>
        public void AddRegion(RstatRegion3D region)
        {
            if (region is RStatBoundary3D) Boundaries.Add((RStatBoundary3D)region);
            else Regions.Add(region);
        }

        /// <summary>
        /// Builds the grid over the boundaries, less the voids, with xResolution cubic cells along
        /// X: sets ElementSize and ResolutionX and fills Nodes and Cubes.
        /// </summary>
        public void BuildSystem(int xResolution)
        {
            Clear();
            var bb = BoundingBox.Empty;
            foreach (var b in Boundaries) if (!b.IsVoid) bb.Union(b.Boundary.GetBoundingBox(true));
            if (!bb.IsValid || bb.Max.X <= bb.Min.X) return;
            ResolutionX = xResolution;
            double h = ElementSize = (bb.Max.X - bb.Min.X) / xResolution;
            NY = Math.Max(1, (int)Math.Ceiling((bb.Max.Y - bb.Min.Y) / h - 1e-9));
            NZ = Math.Max(1, (int)Math.Ceiling((bb.Max.Z - bb.Min.Z) / h - 1e-9));
            Origin = bb.Min.ToCVector();
            var tests = Boundaries.Select(b => Tuple.Create(b.IsVoid, InsideTest(b.Boundary))).ToList();
            for (int k = 0; k < NZ; k++)
                for (int j = 0; j < NY; j++)
                    for (int i = 0; i < ResolutionX; i++)
                    {
                        var c = Origin + new C_vector(i + 0.5, j + 0.5, k + 0.5) * h;
                        if (tests.Any(t => !t.Item1 && t.Item2(c)) && !tests.Any(t => t.Item1 && t.Item2(c))) AddCube(i, j, k).Density = OptTargetDensityPercent;
                    }
        }

        /// <summary>
        /// Applies the regions to the grid afresh: densities (and IsDensityFixed), supports and
        /// loads; AppliedLoad becomes the region loads plus those of the current load case.
        /// </summary>
        public void UpdatePropertiesFromRegions()
        {
            ApplyRegions(true);
        }

        /// <summary>The outer faces of the cells as a mesh coloured by mode, nodes moved by deflection × u.</summary>
        public Mesh GetColoredMesh(double deflection, MESHCOLORMODE mode)
        {
            var m = new Mesh();
            var vals = NodeValues(mode);
            var vi = new Dictionary<int, int>();
            var vv = new List<double>();
            foreach (int k in Cubes.Keys)
            {
                var nk = CubeNodeKeys(k);
                for (int q = 0; q < 6; q++)
                {
                    if (Neighbour(k, q, false) >= 0) continue;
                    var f = new int[4];
                    for (int a = 0; a < 4; a++)
                    {
                        int key = nk[Face[q, a]];
                        if (!vi.TryGetValue(key, out f[a]))
                        {
                            var n = Nodes[key];
                            vi[key] = f[a] = m.Vertices.Add((n.p + n.u * deflection).ToPoint3d());
                            vv.Add(vals[key]);
                        }
                    }
                    m.Faces.AddFace(f[0], f[1], f[2], f[3]);
                }
            }
            Colorize(m, vv, mode);
            return m;
        }

        /// <summary>
        /// The iso surface of the node densities at value iso (marching tetrahedra; the grid is
        /// padded with density 0, so the surface is closed), moved by deflection × u and coloured by
        /// mode. Empty, never null, when nothing crosses iso.
        /// </summary>
        public Mesh GetColorContour(double iso, double deflection, MESHCOLORMODE mode)
        {
            var m = new Mesh();
            var vals = NodeValues(mode);
            var vv = new List<double>();
            var raw = new List<C_vector>();
            var ev = new Dictionary<long, int>();
            int[,] kuhn = { { 1, 3 }, { 1, 5 }, { 2, 3 }, { 2, 6 }, { 4, 5 }, { 4, 6 } };
            int px = ResolutionX + 3, py = NY + 3;
            long total = (long)px * py * (NZ + 3);
            var gk = new long[8];
            var cv = new double[8];
            var cp = new C_vector[8];
            var cu = new C_vector[8];
            var cval = new double[8];
            int Edge(int a, int b)
            {
                long key = Math.Min(gk[a], gk[b]) * total + Math.Max(gk[a], gk[b]);
                if (ev.TryGetValue(key, out int v)) return v;
                double t = (iso - cv[a]) / (cv[b] - cv[a]);
                raw.Add(cp[a] + (cp[b] - cp[a]) * t);
                // A corner with no node (the padding) moves with, and takes the value of, the node at the edge's other end.
                int na = cu[a] == null ? b : a, nb = cu[b] == null ? a : b;
                vv.Add(cval[na] + (cval[nb] - cval[na]) * t);
                C_vector ua = cu[na], ub = cu[nb];
                return ev[key] = m.Vertices.Add((raw[raw.Count - 1] + (ua + (ub - ua) * t) * deflection).ToPoint3d());
            }
            void Tri(int a, int b, int c, C_vector outward)
            {
                if (C_vector.Cross(raw[b] - raw[a], raw[c] - raw[a]) * outward < 0) m.Faces.AddFace(a, c, b);
                else m.Faces.AddFace(a, b, c);
            }
            for (int k = -1; k <= NZ; k++)
                for (int j = -1; j <= NY; j++)
                    for (int i = -1; i <= ResolutionX; i++)
                    {
                        int inside = 0;
                        for (int a = 0; a < 8; a++)
                        {
                            int x = i + (a & 1), y = j + (a >> 1 & 1), z = k + (a >> 2), nk = NodeKey(x, y, z);
                            StatNode3D n = null;
                            bool has = x >= 0 && y >= 0 && z >= 0 && x <= ResolutionX && y <= NY && z <= NZ && Nodes.TryGetValue(nk, out n);
                            gk[a] = (x + 1) + (long)px * ((y + 1) + (long)py * (z + 1));
                            cp[a] = Origin + new C_vector(x, y, z) * ElementSize;
                            cu[a] = has ? n.u : null;
                            cv[a] = has ? n.Density : 0;
                            cval[a] = has ? vals[nk] : 0;
                            if (cv[a] >= iso) inside++;
                        }
                        if (inside == 0 || inside == 8) continue;
                        for (int t = 0; t < 6; t++)
                        {
                            int[] tet = { 0, kuhn[t, 0], kuhn[t, 1], 7 };
                            var ins = tet.Where(a => cv[a] >= iso).ToArray();
                            var outs = tet.Where(a => cv[a] < iso).ToArray();
                            if (ins.Length == 0 || outs.Length == 0) continue;
                            var dir = outs.Aggregate(new C_vector(), (s, a) => s + cp[a]) / outs.Length - ins.Aggregate(new C_vector(), (s, a) => s + cp[a]) / ins.Length;
                            if (ins.Length == 2)
                            {
                                int v0 = Edge(ins[0], outs[0]), v1 = Edge(ins[0], outs[1]), v2 = Edge(ins[1], outs[1]), v3 = Edge(ins[1], outs[0]);
                                Tri(v0, v1, v2, dir);
                                Tri(v0, v2, v3, dir);
                            }
                            else if (ins.Length == 1) Tri(Edge(ins[0], outs[0]), Edge(ins[0], outs[1]), Edge(ins[0], outs[2]), dir);
                            else Tri(Edge(ins[0], outs[0]), Edge(ins[1], outs[0]), Edge(ins[2], outs[0]), dir);
                        }
                    }
            Colorize(m, vv, mode);
            return m;
        }

        /// <summary>
        /// Traces a stress line through seed along principal direction 0, 1 or 2 (as in
        /// PrincipalStressSystem), both ways in midpoint steps of length step, at most maxSteps in
        /// all, until it leaves the cells. Null if seed is in no cell.
        /// </summary>
        public Curve GetStressLine(Point3d seed, int direction, double step, int maxSteps)
        {
            var p0 = seed.ToCVector();
            var c0 = CubeAt(p0);
            if (c0 == null) return null;
            C_vector Dir(C_vector p, C_vector along)
            {
                var c = CubeAt(p);
                if (c == null) return null;
                var v = c.PrincipalStressSystem.Vector[direction];
                return v * along < 0 ? -v : new C_vector(v);
            }
            var pts = new List<Point3d> { seed };
            for (int s = 1; s >= -1; s -= 2)
            {
                var p = p0;
                var along = c0.PrincipalStressSystem.Vector[direction] * s;
                for (int n = 0; n < (maxSteps + (s > 0 ? 1 : 0)) / 2; n++)
                {
                    var d1 = Dir(p, along);
                    var d2 = d1 == null ? null : Dir(p + d1 * (step / 2), d1) ?? d1;
                    if (d2 == null || CubeAt(p + d2 * step) == null) break;
                    p = p + d2 * step;
                    along = d2;
                    if (s > 0) pts.Add(p.ToPoint3d());
                    else pts.Insert(0, p.ToPoint3d());
                }
            }
            return pts.Count < 2 ? null : new PolylineCurve(pts);
        }

        /// <summary>
        /// Finds the nodal forces of the case's load regions and keeps them for the case; the
        /// nodes' AppliedLoad then shows them added to (keepExisting) or instead of (else) those
        /// of earlier cases, with the region loads.
        /// </summary>
        public override void ApplyLoadCase(RStatLoadCase loadCase, bool keepExisting)
        {
            var d = new Dictionary<int, C_vector>();
            foreach (var r in loadCase.Loads.OfType<RStatLoadRegion3D>()) AddLoad(d, r);
            CaseLoads[loadCase] = d;
            foreach (var kv in Nodes)
                kv.Value.AppliedLoad = (keepExisting ? kv.Value.AppliedLoad : kv.Value.RegionLoad) + (d.TryGetValue(kv.Key, out var f) ? f : new C_vector());
        }

        /// <summary>Opens the window whose progress bar the optimisation advances (one at a time).</summary>
        public void LaunhProgressWindow()
        {
            if (Progress == null) Progress = new ProgressWindow("Topostruct 3D");
        }

        protected override void GridChanged()
        {
            foreach (var lc in LoadCases) ApplyLoadCase(lc, false);
            ApplyRegions(false);
        }

        void ApplyRegions(bool resetDensities)
        {
            foreach (var c in Cubes.Values)
            {
                if (resetDensities) c.Density = OptTargetDensityPercent;
                c.IsDensityFixed = false;
            }
            foreach (var n in Nodes.Values)
            {
                n.SupportType = 0;
                n.RegionLoad = new C_vector();
            }
            var loads = new Dictionary<int, C_vector>();
            foreach (var r in Regions)
            {
                if (r is RStatDensityRegion3D dr)
                    foreach (int k in KeysIn(Cubes, c => c.CentrePoint, r.Boundary))
                    {
                        Cubes[k].Density = dr.Density;
                        Cubes[k].IsDensityFixed = true;
                    }
                else if (r is RStatSupportRegion3D sr)
                    foreach (int k in KeysIn(Nodes, n => n.p, r.Boundary)) Nodes[k].SupportType = (sr.Amend ? Nodes[k].SupportType : 0) | (SUPPORTTYPES)((int)sr.SupportType & 7);
                else if (r is RStatLoadRegion3D lr) AddLoad(loads, lr);
            }
            foreach (var kv in loads) Nodes[kv.Key].RegionLoad = kv.Value;
            var lc = Current;
            foreach (var kv in Nodes) kv.Value.AppliedLoad = NodeLoad(kv.Key, kv.Value, lc);
        }

        /// <summary>Adds load × cell volume of every cell inside the region to loads, an eighth to each of its nodes.</summary>
        void AddLoad(Dictionary<int, C_vector> loads, RStatLoadRegion3D r)
        {
            var f = r.Load.ToCVector() * (Math.Pow(ElementSize, 3) / 8);
            foreach (int k in KeysIn(Cubes, c => c.CentrePoint, r.Boundary))
                foreach (int nk in CubeNodeKeys(k)) loads[nk] = (loads.TryGetValue(nk, out var o) ? o : new C_vector()) + f;
        }

        List<int> KeysIn<T>(SortedDictionary<int, T> items, Func<T, C_vector> at, Brep b)
        {
            var inside = InsideTest(b);
            return items.Where(kv => inside(at(kv.Value))).Select(kv => kv.Key).ToList();
        }

        /// <summary>Is a point inside the closed Brep (on it within a thousandth of a cell counts)?</summary>
        Func<C_vector, bool> InsideTest(Brep b)
        {
            double tol = 1e-3 * ElementSize;
            var bb = b.GetBoundingBox(true);
            bb.Inflate(tol);
            return p => bb.Contains(p.ToPoint3d()) && b.IsPointInside(p.ToPoint3d(), tol, false);
        }

        /// <summary>The mode's value at each node: cell values averaged, or the displacement length.</summary>
        Dictionary<int, double> NodeValues(MESHCOLORMODE mode)
        {
            if (mode == MESHCOLORMODE.DISPLACEMENT) return Nodes.ToDictionary(kv => kv.Key, kv => kv.Value.u.Length);
            return AverageAtNodes(c => mode == MESHCOLORMODE.VONMISESSTRESS ? c.VonMisesStress : mode == MESHCOLORMODE.PRINCIPALSTRESS ? c.PrincipalStressSystem.Values[0] : c.Density);
        }

        /// <summary>Vertex colours: blue (lowest value) to red (highest), all blue if the values agree; or the position in the bounding box.</summary>
        static void Colorize(Mesh m, List<double> vals, MESHCOLORMODE mode)
        {
            var bb = m.GetBoundingBox(true);
            double lo = vals.Count > 0 ? vals.Min() : 0, hi = vals.Count > 0 ? vals.Max() : 0, diag = bb.Diagonal.Length;
            int C(double t) => (int)Math.Round(255 * Math.Max(0, Math.Min(1, t)));
            for (int i = 0; i < vals.Count; i++)
            {
                var d = m.Vertices.Point3dAt(i) - bb.Min;
                double t = hi - lo > 1e-9 * Math.Abs(hi) ? (vals[i] - lo) / (hi - lo) : 0;
                m.VertexColors.Add(mode == MESHCOLORMODE.NORMTOBOUNDINGBOXDIAG ? Color.FromArgb(C(d.X / diag), C(d.Y / diag), C(d.Z / diag)) : Color.FromArgb(C(t), C(1 - Math.Abs(2 * t - 1)), C(1 - t)));
            }
        }
    }
}
