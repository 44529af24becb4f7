using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using SawapanStatica;

namespace SawapanStatRhino
{
    /// <summary>
    /// Discretises breps and curves (with points passed along as nodes) into one mesh per surface
    /// and one polyline per curve.
    /// </summary>
    public class RFEMesher
    {
        public List<RFESurface> Surfaces { get; } = new List<RFESurface>();
        public List<RFECurve> Curves { get; } = new List<RFECurve>();
        List<Point3d> nodes = new List<Point3d>();

        /// <summary>
        /// Builds the geometric model: one surface per Brep face, one curve per curve, nodes on the curves where they
        /// cross each other or pass through a point, and each curve divided between its nodes into pieces of about meshSize.
        /// </summary>
        public void Create(List<Brep> breps, List<Curve> curves, List<Point3d> points,
            double tolerance, double endTolerance, double meshSize)
        {
            CReport.Call("Create");
            Surfaces.Clear();
            Curves.Clear();
            nodes = new List<Point3d>(points);
            foreach (Brep b in breps)
            {
                if (b == null) continue;
                for (int i = 0; i < b.Faces.Count; i++) Surfaces.Add(new RFESurface(b.Faces[i].ToNurbsSurface()));
            }
            foreach (Curve c in curves) if (c != null && c.IsValid) Curves.Add(new RFECurve(c));
            for (int i = 0; i < Curves.Count; i++)
            {
                RFECurve a = Curves[i];
                foreach (Point3d p in points)
                    if (a.C.ClosestPoint(p, out double t) && a.C.PointAt(t).DistanceTo(p) <= tolerance) a.T.Add(t);
                for (int j = i + 1; j < Curves.Count; j++)
                    foreach (IntersectionEvent e in Intersection.CurveCurve(a.C, Curves[j].C, tolerance, tolerance))
                    {
                        a.T.Add(e.ParameterA);
                        Curves[j].T.Add(e.ParameterB);
                        if (e.IsOverlap)
                        {
                            a.T.Add(e.OverlapA.T1);
                            Curves[j].T.Add(e.OverlapB.T1);
                        }
                    }
            }
            foreach (RFECurve a in Curves) a.Divide(meshSize, endTolerance);
        }

        /// <summary>
        /// Meshes every surface by Delaunay refinement in its parameter plane (scaled to lengths): the boundary and the
        /// curves on it are kept as edges, the points on it as vertices; triangles are refined while their circumradius
        /// exceeds the size for meshSize or their circumradius-to-shortest-edge ratio exceeds beta, at most iterations
        /// insertions per surface.
        /// </summary>
        public void Discretize(double tolerance, double endTolerance, double meshSize, int iterations, double beta)
        {
            CReport.Call("Discretize");
            foreach (RFESurface s in Surfaces)
                s.TheMesh = new Triangulation(s.S, tolerance, endTolerance, meshSize).Build(Curves, nodes, iterations, beta);
        }

        public class RFESurface
        {
            /// <summary>The surface's mesh.</summary>
            public Mesh TheMesh = new Mesh();
            internal readonly NurbsSurface S;
            internal RFESurface(NurbsSurface s) { S = s; }
        }

        public class RFECurve
        {
            internal readonly Curve C;
            /// <summary>Parameters of the curve's nodes.</summary>
            internal readonly SortedSet<double> T = new SortedSet<double>();
            internal RFECurve(Curve c)
            {
                C = c;
                T.Add(c.Domain.T0);
                T.Add(c.Domain.T1);
            }

            /// <summary>Divides each piece between nodes into equal pieces of at most about meshSize.</summary>
            internal void Divide(double meshSize, double endTolerance)
            {
                // The pieces are split off before the loop adds to T.
                foreach (Curve p in RStatUtils.SplitAt(C, T))
                {
                    double len = p.GetLength();
                    if (len <= endTolerance) continue;
                    int n = Math.Max(1, (int)Math.Ceiling(len / meshSize - 1e-9));
                    foreach (double t in p.DivideByCount(n, true)) T.Add(t);
                }
            }

            /// <summary>The curve's discretisation as a polyline.</summary>
            public Polyline GetPolyline()
            {
                var p = new Polyline();
                foreach (double t in T) p.Add(C.PointAt(t));
                return p;
            }
        }

        /// <summary>A constrained edge: a piece of the surface boundary (C null) or of a curve between parameters T0, T1.</summary>
        class Seg
        {
            public int A, B;
            public RFECurve C;
            public double T0, T1;
            public bool Dead;
        }

        /// <summary>Conforming Delaunay triangulation of one surface's parameter plane, refined as Ruppert's algorithm.</summary>
        class Triangulation
        {
            readonly NurbsSurface s;
            readonly double tol, endTol, size, u0, v0, su, sv, w, h;
            readonly List<Point3d> P = new List<Point3d>();
            readonly List<int[]> tri = new List<int[]>();
            readonly Dictionary<(int, int), int> edge = new Dictionary<(int, int), int>();
            readonly List<Seg> segs = new List<Seg>();
            readonly Queue<Seg> queue = new Queue<Seg>();

            public Triangulation(NurbsSurface surface, double tolerance, double endTolerance, double meshSize)
            {
                s = surface;
                tol = tolerance;
                endTol = endTolerance;
                size = meshSize;
                Interval du = s.Domain(0), dv = s.Domain(1);
                u0 = du.T0;
                v0 = dv.T0;
                su = Scale(0, du, dv);
                sv = Scale(1, dv, du);
                w = du.Length * su;
                h = dv.Length * sv;
                double r = 10 * (w + h);
                P.Add(new Point3d(-r, -r, 0));
                P.Add(new Point3d(r + w, -r, 0));
                P.Add(new Point3d(0.5 * w, r + h, 0));
                Add(0, 1, 2);
            }

            /// <summary>Length per unit parameter in one direction: the longest of three iso-curves.</summary>
            double Scale(int dir, Interval d, Interval other)
            {
                double l = 0;
                foreach (double c in new[] { other.T0, other.Mid, other.T1 }) l = Math.Max(l, s.IsoCurve(dir, c).GetLength());
                return l > 0 ? l / d.Length : 1;
            }

            Point3d Plane2D(double u, double v) => new Point3d((u - u0) * su, (v - v0) * sv, 0);
            Point3d At(Point3d q) => s.PointAt(u0 + q.X / su, v0 + q.Y / sv);

            /// <summary>The point of the plane closest to a point in space, and its distance from the surface.</summary>
            Point3d Project(Point3d p, out double dist)
            {
                s.ClosestPoint(p, out double u, out double v);
                dist = s.PointAt(u, v).DistanceTo(p);
                return Plane2D(u, v);
            }

            public Mesh Build(List<RFECurve> curves, List<Point3d> nodes, int iterations, double beta)
            {
                Interval du = s.Domain(0), dv = s.Domain(1);
                Side(0, dv.T0, du, false);
                Side(1, du.T1, dv, false);
                Side(0, dv.T1, du, true);
                Side(1, du.T0, dv, true);
                foreach (Point3d p in nodes)
                {
                    Point3d q = Project(p, out double d);
                    if (d <= tol) Forced(q);
                }
                foreach (RFECurve c in curves) OnCurve(c);
                for (int k = 3; k < P.Count; k++) foreach (Seg g in segs) if (Encroached(g, P[k])) queue.Enqueue(g);
                Refine(iterations, beta);
                var m = new Mesh();
                for (int k = 3; k < P.Count; k++) m.Vertices.Add(At(P[k]));
                foreach (int[] t in tri) if (t != null && t[0] > 2 && t[1] > 2 && t[2] > 2) m.Faces.AddFace(t[0] - 3, t[1] - 3, t[2] - 3);
                m.Normals.ComputeNormals();
                return m;
            }

            /// <summary>One side of the parameter rectangle, divided evenly by length into pieces of at most about the size.</summary>
            void Side(int dir, double c, Interval d, bool back)
            {
                Curve iso = s.IsoCurve(dir, c);
                int n = Math.Max(1, (int)Math.Ceiling(iso.GetLength() / size - 1e-9));
                var ts = new List<double>(iso.DivideByCount(n, true));
                if (ts.Count == n) ts.Add(d.T1);
                ts[0] = d.T0;
                ts[n] = d.T1;
                if (back) ts.Reverse();
                int prev = -1;
                foreach (double t in ts)
                {
                    int k = Forced(dir == 0 ? Plane2D(t, c) : Plane2D(c, t));
                    if (prev >= 0 && prev != k) segs.Add(new Seg { A = prev, B = k });
                    prev = k;
                }
            }

            /// <summary>The pieces of a curve between nodes that lie on the surface become constrained edges (their nodes vertices).</summary>
            void OnCurve(RFECurve c)
            {
                var ts = new List<double>(c.T);
                for (int i = 0; i + 1 < ts.Count; i++)
                {
                    Point3d a = Project(c.C.PointAt(ts[i]), out double da), b = Project(c.C.PointAt(ts[i + 1]), out double db);
                    Project(c.C.PointAt(0.5 * (ts[i] + ts[i + 1])), out double dm);
                    if (da > tol || db > tol || dm > tol) continue;
                    int ia = Forced(a), ib = Forced(b);
                    if (ia == ib) continue;
                    // A piece along an existing edge (e.g. the boundary) takes that edge over, so its splits stay on the curve.
                    Seg g = OnSegment(0.5 * (P[ia] + P[ib]), out _);
                    if (g == null) segs.Add(new Seg { A = ia, B = ib, C = c, T0 = ts[i], T1 = ts[i + 1] });
                    else if (g.A == ia && g.B == ib || g.A == ib && g.B == ia)
                    {
                        g.C = c;
                        g.T0 = g.A == ia ? ts[i] : ts[i + 1];
                        g.T1 = g.A == ia ? ts[i + 1] : ts[i];
                    }
                }
            }

            /// <summary>
            /// Index of the vertex within the end tolerance of q, else of q newly inserted; on a constrained edge q splits
            /// the edge there.
            /// </summary>
            int Forced(Point3d q)
            {
                for (int k = 3; k < P.Count; k++) if (P[k].DistanceTo(q) <= endTol) return k;
                Seg g = OnSegment(q, out double t);
                if (g == null) return Insert(q);
                if (g.C != null) g.C.C.ClosestPoint(At(q), out t);
                return Split(g, q, t);
            }

            /// <summary>The live constrained edge that q lies on within tolerance, between its ends.</summary>
            Seg OnSegment(Point3d q, out double t)
            {
                t = 0;
                foreach (Seg g in segs)
                {
                    if (g.Dead) continue;
                    var l = new Line(P[g.A], P[g.B]);
                    t = l.ClosestParameter(q);
                    if (t * l.Length > endTol && (1 - t) * l.Length > endTol && l.PointAt(t).DistanceTo(q) <= tol) return g;
                }
                return null;
            }

            /// <summary>True when q lies strictly inside the circle on the edge as diameter.</summary>
            bool Encroached(Seg g, Point3d q) => !g.Dead && (P[g.A] - q) * (P[g.B] - q) < -1e-12 * P[g.A].DistanceToSquared(P[g.B]);

            /// <summary>Splits an edge at q (parameter t on its curve) and queues what the new vertex and pieces encroach.</summary>
            int Split(Seg g, Point3d q, double t)
            {
                CReport.Call("SplitSegment");
                g.Dead = true;
                if (g.C != null) g.C.T.Add(t);
                int m = Insert(q);
                var parts = new[] { new Seg { A = g.A, B = m, C = g.C, T0 = g.T0, T1 = t }, new Seg { A = m, B = g.B, C = g.C, T0 = t, T1 = g.T1 } };
                foreach (Seg o in segs) if (Encroached(o, q)) queue.Enqueue(o);
                segs.AddRange(parts);
                foreach (Seg o in parts) for (int k = 3; k < P.Count; k++) if (Encroached(o, P[k])) { queue.Enqueue(o); break; }
                return m;
            }

            /// <summary>Splits a constrained edge at its middle (on its curve for a curve's edge).</summary>
            void SplitMiddle(Seg g)
            {
                if (g.C == null) { Split(g, 0.5 * (P[g.A] + P[g.B]), 0); return; }
                double t = 0.5 * (g.T0 + g.T1);
                Split(g, Project(g.C.C.PointAt(t), out _), t);
            }

            /// <summary>
            /// Inserts q into the triangle holding it (or the two sharing the edge it lies on), then flips edges
            /// (Lawson) until the triangles around q are Delaunay again.
            /// </summary>
            int Insert(Point3d q)
            {
                CReport.Call("InsertVertex");
                int k = P.Count, j = -1;
                P.Add(q);
                int[] t = null;
                for (int i = 0; i < tri.Count && t == null; i++)
                {
                    if (tri[i] == null) continue;
                    int on = -1, c = 0;
                    for (int e = 0; e < 3; e++)
                    {
                        Point3d a = P[tri[i][e]], b = P[tri[i][(e + 1) % 3]];
                        double o = Orient(a, b, q), eps = 1e-12 * a.DistanceToSquared(b);
                        if (o >= -eps) c++;
                        if (Math.Abs(o) <= eps) on = e;
                    }
                    if (c < 3) continue;
                    t = tri[i];
                    j = on;
                    Kill(i);
                }
                var stack = new Stack<(int, int)>();
                var fan = new List<int>();
                if (j < 0) fan.AddRange(t);
                else
                {
                    int a = t[j], b = t[(j + 1) % 3], n = edge[(b, a)];
                    fan.AddRange(new[] { b, t[(j + 2) % 3], a, Third(tri[n], b, a) });
                    Kill(n);
                }
                for (int i = 0; i < fan.Count; i++)
                {
                    int a = fan[i], b = fan[(i + 1) % fan.Count];
                    Add(a, b, k);
                    stack.Push((a, b));
                }
                while (stack.Count > 0)
                {
                    var (a, b) = stack.Pop();
                    if (!edge.TryGetValue((a, b), out int i1) || !edge.TryGetValue((b, a), out int i2) || Third(tri[i1], a, b) != k) continue;
                    int d = Third(tri[i2], b, a);
                    if (!InCircle(P[a], P[b], q, P[d]) || Orient(P[a], P[d], q) <= 0 || Orient(P[d], P[b], q) <= 0) continue;
                    Kill(i1);
                    Kill(i2);
                    Add(a, d, k);
                    Add(d, b, k);
                    stack.Push((a, d));
                    stack.Push((d, b));
                }
                return k;
            }

            void Add(int a, int b, int c)
            {
                edge[(a, b)] = edge[(b, c)] = edge[(c, a)] = tri.Count;
                tri.Add(new[] { a, b, c });
            }

            void Kill(int i)
            {
                for (int e = 0; e < 3; e++) edge.Remove((tri[i][e], tri[i][(e + 1) % 3]));
                tri[i] = null;
            }

            /// <summary>The vertex of t after the edge a, b.</summary>
            static int Third(int[] t, int a, int b) => t[0] != a && t[0] != b ? t[0] : t[1] != a && t[1] != b ? t[1] : t[2];

            static double Orient(Point3d a, Point3d b, Point3d c) => (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);

            /// <summary>True when d lies inside the circle through a, b, c (counter-clockwise), beyond round-off.</summary>
            static bool InCircle(Point3d a, Point3d b, Point3d c, Point3d d)
            {
                double ax = a.X - d.X, ay = a.Y - d.Y, bx = b.X - d.X, by = b.Y - d.Y, cx = c.X - d.X, cy = c.Y - d.Y;
                double a2 = ax * ax + ay * ay, b2 = bx * bx + by * by, c2 = cx * cx + cy * cy, l = Math.Max(a2, Math.Max(b2, c2));
                return a2 * (bx * cy - cx * by) + b2 * (cx * ay - ax * cy) + c2 * (ax * by - bx * ay) > 1e-12 * l * l;
            }

            static Point3d Circumcentre(Point3d a, Point3d b, Point3d c)
            {
                double bx = b.X - a.X, by = b.Y - a.Y, cx = c.X - a.X, cy = c.Y - a.Y, d = 2 * (bx * cy - by * cx);
                double b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;
                return new Point3d(a.X + (cy * b2 - by * c2) / d, a.Y + (bx * c2 - cx * b2) / d, 0);
            }

            /// <summary>
            /// Splits encroached edges first; then inserts the circumcentre of the largest bad triangle, or splits the edges it
            /// would encroach; last, splits edges missing from the triangulation. Stops when nothing is left or after the cap.
            /// </summary>
            void Refine(int iterations, double beta)
            {
                double rmax = size / Math.Sqrt(3);
                int steps = 0;
                while (steps < iterations)
                {
                    if (queue.Count > 0)
                    {
                        Seg g = queue.Dequeue();
                        if (g.Dead) continue;
                        SplitMiddle(g);
                        steps++;
                        continue;
                    }
                    Point3d best = Point3d.Origin;
                    double worst = 0;
                    foreach (int[] t in tri)
                    {
                        if (t == null || t[0] < 3 || t[1] < 3 || t[2] < 3) continue;
                        Point3d a = P[t[0]], b = P[t[1]], c = P[t[2]], o = Circumcentre(a, b, c);
                        double r = o.DistanceTo(a), e = Math.Min(a.DistanceTo(b), Math.Min(b.DistanceTo(c), c.DistanceTo(a)));
                        bool inside = o.X >= -endTol && o.X <= w + endTol && o.Y >= -endTol && o.Y <= h + endTol;
                        if (inside && (r > rmax || r > beta * e) && r > worst)
                        {
                            worst = r;
                            best = o;
                        }
                    }
                    if (worst > 0)
                    {
                        foreach (Seg g in segs) if (Encroached(g, best)) queue.Enqueue(g);
                        if (queue.Count > 0) continue;
                        CReport.Call("Refine");
                        Insert(best);
                        steps++;
                        continue;
                    }
                    foreach (Seg g in segs) if (!g.Dead && !edge.ContainsKey((g.A, g.B)) && !edge.ContainsKey((g.B, g.A))) queue.Enqueue(g);
                    if (queue.Count == 0) break;
                }
            }
        }
    }
}
