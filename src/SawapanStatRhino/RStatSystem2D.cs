using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry;
using SawapanStatica;

namespace SawapanStatRhino
{
    /// <summary>
    /// The 2D topology model in Rhino terms: built from curve regions, with results as meshes,
    /// curves and lines.
    /// </summary>
    public class RStatSystem2D : StatSystem2D
    {
        /// <summary>The design domain: solid boundaries and voids.</summary>
        public List<RStatBoundary2D> Boundaries { get; } = new List<RStatBoundary2D>();

        /// <summary>Density, load and support regions, applied by UpdatePropertiesFromRegions.</summary>
        public List<RstatRegion2D> Regions { get; } = new List<RstatRegion2D>();

        /// <summary>Adds a boundary to Boundaries, any other region to Regions.</summary>
        public void AddRegion(RstatRegion2D region)
        {
            if (region is RStatBoundary2D) Boundaries.Add((RStatBoundary2D)region);
            else Regions.Add(region);
        }

        /// <summary>True if v lies inside or on the closed curve in the XY plane.</summary>
        bool Inside(Curve c, C_vector2D v)
        {
            var r = c.Contains(new Point3d(v.x, v.y, 0), Plane.WorldXY, Math.Max(ElementSize * 1e-6, 1e-9));
            return r == PointContainment.Inside || r == PointContainment.Coincident;
        }

        /// <summary>
        /// Builds the grid over the boundaries' bounding box with xResolution square cells along X,
        /// keeping the cells whose centre is inside a solid boundary and in no void: sets
        /// ElementSize and ResolutionX and fills Nodes and Quads.
        /// </summary>
        public void BuildSystem(int xResolution)
        {
            Clear();
            ResolutionX = xResolution;
            var box = BoundingBox.Empty;
            foreach (var b in Boundaries) if (!b.IsVoid && b.Boundary != null) box.Union(b.Boundary.GetBoundingBox(true));
            if (!box.IsValid || !(box.Max.X > box.Min.X)) return;
            ElementSize = (box.Max.X - box.Min.X) / xResolution;
            ResolutionY = Math.Max(1, (int)Math.Ceiling((box.Max.Y - box.Min.Y) / ElementSize - 1e-9));
            OriginX = box.Min.X;
            OriginY = box.Min.Y;
            var at = new Dictionary<(int, int), StatNode2D>();
            var cells = new List<StatPlate2DSquare>();
            for (int i = 0; i < ResolutionX; i++)
                for (int j = 0; j < ResolutionY; j++)
                {
                    var c = new C_vector2D(OriginX + (i + 0.5) * ElementSize, OriginY + (j + 0.5) * ElementSize);
                    if (Boundaries.Any(b => b.Boundary != null && !b.IsVoid && Inside(b.Boundary, c)) && !Boundaries.Any(b => b.Boundary != null && b.IsVoid && Inside(b.Boundary, c)))
                        cells.Add(CellAt(at, i, j, ElementSize));
                }
            Renumber(cells.SelectMany(q => q.nd).Distinct(), cells);
        }

        /// <summary>
        /// Applies the regions to the grid afresh: cells not in a density region start at
        /// OptTargetDensityPercent, those in one take and keep its density; then supports,
        /// prescribed displacements and loads.
        /// </summary>
        public void UpdatePropertiesFromRegions()
        {
            double d0 = Math.Min(1, Math.Max(OptMinimumAllowedDensity, OptTargetDensityPercent));
            foreach (var q in Quads.Values) { q.Density = d0; q.IsDensityFixed = false; }
            foreach (var r in Regions.OfType<RStatDensityRegion2D>())
                foreach (var q in Quads.Values)
                    if (Inside(r.Boundary, q.CentrePoint)) { q.Density = r.Density; q.IsDensityFixed = true; }
            ApplySupportsAndLoads();
        }

        /// <summary>Support regions in order (each amending or replacing), then the loads of the current load case.</summary>
        protected override void ApplySupportsAndLoads()
        {
            foreach (var nd in Nodes.Values) { nd.SupportType = 0; nd.PrescribedDisplacement = new C_vector2D(); }
            foreach (var r in Regions.OfType<RStatSupportRegion2D>())
                foreach (var nd in Nodes.Values)
                    if (Inside(r.Boundary, nd.p))
                    {
                        nd.SupportType = r.Amend ? nd.SupportType | r.SupportType : r.SupportType;
                        nd.PrescribedDisplacement = new C_vector2D(r.Displacement.X, r.Displacement.Y);
                    }
            ApplyLoadCase(Current, false);
        }

        /// <summary>
        /// Adds the load case's load regions to the nodes' AppliedLoad; unless keepExisting, the loads
        /// are first reset to those of the model's own load regions. The case's SelfWeightFactor
        /// then holds.
        /// </summary>
        public override void ApplyLoadCase(RStatLoadCase loadCase, bool keepExisting)
        {
            if (!keepExisting)
            {
                foreach (var nd in Nodes.Values) nd.AppliedLoad = new C_vector2D();
                AddAreaLoads(Regions);
                SelfWeightFactor = 1;
            }
            if (loadCase == null) return;
            AddAreaLoads(loadCase.Loads);
            SelfWeightFactor = loadCase.SelfWeightFactor;
        }

        /// <summary>Each load region's load [N/m²] × cell area, a quarter on each corner of the cells inside.</summary>
        void AddAreaLoads(IEnumerable<object> items)
        {
            double a = ElementSize * ElementSize / 4;
            foreach (var r in items.OfType<RStatLoadRegion2D>())
                foreach (var q in Quads.Values)
                    if (Inside(r.Boundary, q.CentrePoint))
                        foreach (var nd in q.nd) nd.AppliedLoad = new C_vector2D(nd.AppliedLoad.x + r.Load.X * a, nd.AppliedLoad.y + r.Load.Y * a);
        }

        /// <summary>
        /// The cells as a mesh, four vertices each, moved by deflection × u and coloured by mode:
        /// density from white (0) to black (1); the others from blue (least) over green to red (most).
        /// </summary>
        public Mesh GetColoredMesh(double deflection, MESHCOLORMODE mode)
        {
            Func<StatPlate2DSquare, int, double> val = (q, k) =>
                mode == MESHCOLORMODE.DENSITY ? q.Density : mode == MESHCOLORMODE.VONMISESSTRESS ? q.VonMisesStress :
                mode == MESHCOLORMODE.DISPLACEMENT ? Math.Sqrt(q.nd[k].u.LengthSquared) : q.Stress.EigenVal1;
            double lo = 0, hi = 1;
            if (mode != MESHCOLORMODE.DENSITY && Quads.Count > 0)
            {
                var all = Quads.Values.SelectMany(q => Enumerable.Range(0, 4).Select(k => val(q, k))).ToList();
                lo = all.Min();
                hi = all.Max();
            }
            var m = new Mesh();
            foreach (var q in Quads.Values)
            {
                for (int k = 0; k < 4; k++)
                {
                    var nd = q.nd[k];
                    m.Vertices.Add(nd.p.x + deflection * nd.u.x, nd.p.y + deflection * nd.u.y, 0);
                    double t = hi > lo ? Math.Min(1, Math.Max(0, (val(q, k) - lo) / (hi - lo))) : 0;
                    int g = (int)Math.Round(255 * (1 - t));
                    m.VertexColors.Add(mode == MESHCOLORMODE.DENSITY ? Color.FromArgb(g, g, g) : t < 0.5
                        ? Color.FromArgb(0, (int)(510 * t), (int)(255 - 510 * t)) : Color.FromArgb((int)(510 * t - 255), (int)(510 - 510 * t), 0));
                }
                int n = m.Vertices.Count;
                m.Faces.AddFace(n - 4, n - 3, n - 2, n - 1);
            }
            m.Normals.ComputeNormals();
            return m;
        }

        /// <summary>The chosen principal direction at v, bilinear in the nodal stresses, turned to follow prev; null outside or unstressed.</summary>
        C_vector2D? Direction(Dictionary<(int, int), StatPlate2DSquare> at, C_vector2D v, int direction, C_vector2D prev)
        {
            if (!at.TryGetValue(Cell(v), out StatPlate2DSquare q)) return null;
            double s = (v.x - q.nd[0].p.x) / ElementSize, t = (v.y - q.nd[0].p.y) / ElementSize;
            double[] w = { (1 - s) * (1 - t), s * (1 - t), s * t, (1 - s) * t };
            var st = new StatStress2D();
            for (int k = 0; k < 4; k++) st.Set(st.xx + w[k] * q.nd[k].Stress.xx, st.xy + w[k] * q.nd[k].Stress.xy, st.yy + w[k] * q.nd[k].Stress.yy);
            if (st.xx == 0 && st.xy == 0 && st.yy == 0) return null;
            var d = direction == 0 ? st.EigenVec1 : st.EigenVec2;
            return d.x * prev.x + d.y * prev.y < 0 ? new C_vector2D(-d.x, -d.y) : d;
        }

        /// <summary>Midpoint steps of StressLineStep from seed, first along sign × the direction there.</summary>
        List<Point3d> Trace(Dictionary<(int, int), StatPlate2DSquare> at, C_vector2D v, int direction, double sign, int steps)
        {
            var pts = new List<Point3d>();
            double h = StressLineStep;
            var d0 = Direction(at, v, direction, new C_vector2D(1, 1));
            if (d0 == null) return pts;
            var prev = new C_vector2D(sign * d0.Value.x, sign * d0.Value.y);
            for (int i = 0; i < steps; i++)
            {
                var k1 = Direction(at, v, direction, prev);
                if (k1 == null) break;
                var k2 = Direction(at, new C_vector2D(v.x + 0.5 * h * k1.Value.x, v.y + 0.5 * h * k1.Value.y), direction, k1.Value);
                if (k2 == null) break;
                v = new C_vector2D(v.x + h * k2.Value.x, v.y + h * k2.Value.y);
                pts.Add(v.ToPoint3d());
                prev = k2.Value;
            }
            return pts;
        }

        /// <summary>
        /// Traces a stress line through seed along the first (direction 0) or second (1) principal
        /// direction of the nodal stresses, both ways, in steps of StressLineStep, at most
        /// StressLineMaxSteps in all; null if it makes no step.
        /// </summary>
        public Curve GetStressLine(Point3d seed, int direction)
        {
            var at = Quads.Values.ToDictionary(q => Cell(q.CentrePoint));
            var v = new C_vector2D(seed.X, seed.Y);
            var pts = Trace(at, v, direction, -1, StressLineMaxSteps / 2);
            pts.Reverse();
            pts.Add(v.ToPoint3d());
            pts.AddRange(Trace(at, v, direction, 1, StressLineMaxSteps - StressLineMaxSteps / 2));
            return pts.Count < 2 ? null : new PolylineCurve(pts);
        }

        /// <summary>The iso line of the node densities at value iso, as separate segments, one or two per cell, on the nodes moved by deflection × u.</summary>
        public List<Line> GetContour(double iso, double deflection)
        {
            var lines = new List<Line>();
            foreach (var q in Quads.Values)
            {
                var cut = new List<Point3d>();
                for (int k = 0; k < 4; k++)
                {
                    StatNode2D a = q.nd[k], b = q.nd[(k + 1) % 4];
                    double fa = a.Density - iso, fb = b.Density - iso;
                    double ax = a.p.x + deflection * a.u.x, ay = a.p.y + deflection * a.u.y, bx = b.p.x + deflection * b.u.x, by = b.p.y + deflection * b.u.y;
                    if ((fa < 0) != (fb < 0)) cut.Add(new Point3d(ax + fa / (fa - fb) * (bx - ax), ay + fa / (fa - fb) * (by - ay), 0));
                }
                if (cut.Count == 2) lines.Add(new Line(cut[0], cut[1]));
                if (cut.Count != 4) continue;
                // A saddle: the side that the cell's mean lies on joins across the centre.
                bool join02 = (q.nd[0].Density >= iso) == (q.nd.Average(n => n.Density) >= iso);
                lines.Add(join02 ? new Line(cut[0], cut[1]) : new Line(cut[3], cut[0]));
                lines.Add(join02 ? new Line(cut[2], cut[3]) : new Line(cut[1], cut[2]));
            }
            return lines;
        }

        /// <summary>Opens the window whose progress bar the optimisation advances, closing one still open.</summary>
        public void LaunhProgressWindow()
        {
            CloseProgress();
            Progress = new ProgressWindow("Topostruct 2D");
        }
    }
}
