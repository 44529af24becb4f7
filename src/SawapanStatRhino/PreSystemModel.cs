using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using SawapanStatica;

namespace SawapanStatRhino
{
    /// <summary>
    /// Collects the model components of the FEA System component and turns them into an
    /// RStatSystem: curves split and intersected, nodes merged, mesh faces and shells to quads, regions, supports,
    /// loads and load cases applied.
    /// </summary>
    public class PreSystemModel
    {
        public double CurveSubdivmaxLength = 10000;
        public double CurveSubdivminLength = 0.05;
        public double CurveSubdivTolerance = 0.1;
        public bool IntersectCurves = true;
        public double IntersectionTolerancce = 0.0001;
        public double NodeMergeTolerancce = 0.0001;

        public List<FECurve> Curves = new List<FECurve>();
        public List<FEMesh> Meshes = new List<FEMesh>();
        public List<FeFrameElement> Frames = new List<FeFrameElement>();
        public List<FeShellElement> Shells = new List<FeShellElement>();
        public List<FEPointLoad> PointLoads = new List<FEPointLoad>();
        public List<FEPointSupport> PointSupports = new List<FEPointSupport>();
        public List<FERegionLoad> RegionLoads = new List<FERegionLoad>();
        public List<FERegionMaterial> RegionMaterials = new List<FERegionMaterial>();
        public List<FERegionSupport> RegionSupports = new List<FERegionSupport>();
        public List<RStatLoadCase> LoadCases = new List<RStatLoadCase>();

        RStatSystem sys;
        readonly Dictionary<(long, long, long), List<StatNode>> grid = new Dictionary<(long, long, long), List<StatNode>>();

        /// <summary>Forgets every component added before.</summary>
        public void Clear()
        {
            Curves.Clear();
            Meshes.Clear();
            Frames.Clear();
            Shells.Clear();
            PointLoads.Clear();
            PointSupports.Clear();
            RegionLoads.Clear();
            RegionMaterials.Clear();
            RegionSupports.Clear();
            LoadCases.Clear();
        }

        /// <summary>Adds a model component by its type; returns false for an object of no known type (ignored).</summary>
        public bool Add(object component)
        {
            if (component is FECurve) Curves.Add((FECurve)component);
            else if (component is FEMesh) Meshes.Add((FEMesh)component);
            else if (component is FeFrameElement) Frames.Add((FeFrameElement)component);
            else if (component is FeShellElement) Shells.Add((FeShellElement)component);
            else if (component is FEPointLoad) PointLoads.Add((FEPointLoad)component);
            else if (component is FEPointSupport) PointSupports.Add((FEPointSupport)component);
            else if (component is FERegionLoad) RegionLoads.Add((FERegionLoad)component);
            else if (component is FERegionMaterial) RegionMaterials.Add((FERegionMaterial)component);
            else if (component is FERegionSupport) RegionSupports.Add((FERegionSupport)component);
            else if (component is RStatLoadCase) LoadCases.Add((RStatLoadCase)component);
            else return false;
            return true;
        }

        /// <summary>
        /// Builds into the cleared system: curves split at their crossings (IntersectCurves) and at the points of
        /// loads, supports, frame ends and shell corners lying on them, then subdivided between the minimum and maximum
        /// span within the curve tolerance; frame elements; a quad per mesh face (a triangle repeats its last node) and
        /// shell element; nodes merged within NodeMergeTolerancce and numbered 0..n-1 in Nodes order; supports (curves,
        /// points, regions), region cross sections, shell materials and thicknesses, the loads and the load cases.
        /// </summary>
        public void Proccess(RStatSystem system)
        {
            sys = system;
            grid.Clear();
            system.Tolerance = NodeMergeTolerancce;
            var marks = new List<Point3d>();
            foreach (FEPointLoad l in PointLoads) marks.Add(l.P);
            foreach (FEPointSupport s in PointSupports) marks.Add(s.P);
            foreach (FeFrameElement f in Frames) marks.AddRange(new[] { f.P0, f.P1 });
            foreach (FEMesh m in Meshes) marks.AddRange(m.m.Vertices.ToPoint3dArray());
            foreach (FeShellElement s in Shells) marks.AddRange(s.P);
            foreach (RStatLoadCase lc in LoadCases) marks.AddRange(lc.Loads.OfType<FEPointLoad>().Select(l => l.P));
            var cuts = Curves.Select(c => new List<double>()).ToList();
            for (int i = 0; i < Curves.Count; i++)
            {
                Curve c = Curves[i].c;
                double t;
                for (int j = i + 1; IntersectCurves && j < Curves.Count; j++)
                {
                    foreach (IntersectionEvent e in Intersection.CurveCurve(c, Curves[j].c, IntersectionTolerancce, IntersectionTolerancce))
                    {
                        cuts[i].Add(e.ParameterA);
                        cuts[j].Add(e.ParameterB);
                    }
                }
                foreach (Point3d p in marks)
                {
                    if (c.ClosestPoint(p, out t) && c.PointAt(t).DistanceTo(p) <= IntersectionTolerancce) cuts[i].Add(t);
                }
                cuts[i].Sort();
                foreach (Curve piece in RStatUtils.SplitAt(c, cuts[i]))
                {
                    Polyline pl = piece.ToPolyline(CurveSubdivTolerance, 0, CurveSubdivminLength, CurveSubdivmaxLength).ToPolyline();
                    for (int k = 0; k + 1 < pl.Count; k++)
                    {
                        StatBeam b = AddBeam(pl[k], pl[k + 1], Curves[i].CrossSection, Curves[i].AppliedLoad, Vector3d.ZAxis);
                        if (b == null) continue;
                        b.Node0.SupportType |= Curves[i].SupportType;
                        b.Node1.SupportType |= Curves[i].SupportType;
                    }
                }
            }
            foreach (FeFrameElement f in Frames) AddBeam(f.P0, f.P1, f.CrossSection, f.AppliedLoad, f.UpVector);
            foreach (FEMesh m in Meshes)
            {
                foreach (MeshFace fc in m.m.Faces)
                {
                    AddQuad(new[] { fc.A, fc.B, fc.C, fc.D }.Select(i => m.m.Vertices.Point3dAt(i)), m.Material, m.Thickness, m.AppliedAreaLoad, m.NormalAreaLoad);
                }
            }
            foreach (FeShellElement s in Shells) AddQuad(s.P, s.Material, s.Thickness, s.AppliedAreaLoad, s.NormalAreaLoad);
            foreach (FEPointSupport s in PointSupports)
            {
                StatNode n = system.NearestNode(s.P.ToCVector());
                if (n != null) n.SupportType |= s.SupportType;
            }
            foreach (FERegionSupport r in RegionSupports)
            {
                foreach (StatNode n in system.Nodes)
                {
                    if (r.Contains(n.p.ToPoint3d(), NodeMergeTolerancce)) n.SupportType = r.AmmendSupport ? n.SupportType | r.SupportType : r.SupportType;
                }
            }
            foreach (FERegionMaterial r in RegionMaterials)
            {
                foreach (StatBeam b in system.Beams)
                {
                    if (r.CrossSection != null && r.Contains(RStatSystem.PointOn(b, 0.5), NodeMergeTolerancce)) b.CrossSection = r.CrossSection;
                }
                foreach (StatShellQuad q in system.Quads)
                {
                    if (!r.Contains(q.Centre.ToPoint3d(), NodeMergeTolerancce)) continue;
                    if (r.ShellMaterial != null) q.Material = r.ShellMaterial;
                    if (r.ShellThickness != 0) q.Thickness = r.ShellThickness;
                }
            }
            C_vector[] f0 = system.Nodes.Select(n => n.Load).ToArray(), q0 = system.Beams.Select(b => b.AppliedLoad).ToArray(), a0 = system.Quads.Select(q => q.AppliedAreaLoad).ToArray();
            double[] n0 = system.Quads.Select(q => q.NormalAreaLoad).ToArray();
            foreach (object l in PointLoads.Cast<object>().Concat(RegionLoads)) system.ApplyLoad(l, f0, q0, a0, n0);
            for (int i = 0; i < f0.Length; i++) system.Nodes[i].Load = f0[i];
            for (int i = 0; i < q0.Length; i++) system.Beams[i].AppliedLoad = q0[i];
            for (int i = 0; i < a0.Length; i++)
            {
                system.Quads[i].AppliedAreaLoad = a0[i];
                system.Quads[i].NormalAreaLoad = n0[i];
            }
            system.LoadCases.AddRange(LoadCases);
        }

        /// <summary>The node within NodeMergeTolerancce of p (searched in a grid of that cell size), or a new one.</summary>
        StatNode GetNode(Point3d p)
        {
            double h = Math.Max(NodeMergeTolerancce, 1e-12);
            long x = (long)Math.Floor(p.X / h), y = (long)Math.Floor(p.Y / h), z = (long)Math.Floor(p.Z / h);
            List<StatNode> cell;
            for (int d = 0; d < 27; d++)
            {
                if (!grid.TryGetValue((x + d % 3 - 1, y + d / 3 % 3 - 1, z + d / 9 - 1), out cell)) continue;
                foreach (StatNode n in cell)
                {
                    if ((n.p - p.ToCVector()).Length <= NodeMergeTolerancce) return n;
                }
            }
            var node = new StatNode(sys.Nodes.Count, p.ToCVector());
            sys.Nodes.Add(node);
            if (!grid.TryGetValue((x, y, z), out cell)) grid[(x, y, z)] = cell = new List<StatNode>();
            cell.Add(node);
            return node;
        }

        /// <summary>A quad on the corners' nodes with a copy of the loads; a triangle when two merge, none when fewer than three are left.</summary>
        void AddQuad(IEnumerable<Point3d> corners, StatMaterial m, double t, Vector3d load, double normal)
        {
            StatNode[] n = corners.Select(GetNode).Distinct().ToArray();
            if (n.Length < 3) return;
            sys.Quads.Add(new StatShellQuad(n[0], n[1], n[2], n[n.Length - 1], m, t) { AppliedAreaLoad = load.ToCVector(), NormalAreaLoad = normal });
        }

        /// <summary>A beam from p0 to p1 with a copy of the load and up vector; null when the ends merge into one node.</summary>
        StatBeam AddBeam(Point3d p0, Point3d p1, StatCrossSection cs, Vector3d load, Vector3d up)
        {
            StatNode n0 = GetNode(p0), n1 = GetNode(p1);
            if (n0 == n1) return null;
            var b = new StatBeam(n0, n1, cs) { AppliedLoad = load.ToCVector(), UpVector = up.ToCVector() };
            sys.Beams.Add(b);
            return b;
        }
    }
}
