using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using SawapanStatica;

namespace SawapanStatRhino
{
    /// <summary>
    /// Traces principal stress lines over the shell quads of a solved system. The quads' stresses at the
    /// layer are averaged at the nodes as global 3×3 tensors, interpolated bilinearly inside a quad and
    /// taken in its plane, so the directions turn smoothly from quad to quad.
    /// </summary>
    public class RstatLineTracer
    {
        public RStatSystem System;

        /// <summary>Layer of the traced stress field: -1 bottom, 0 mid, +1 top.</summary>
        public double Layer = 1.0;

        double[][,] nodeTensor;

        /// <summary>Size (√area) of the quad that held the last point looked up.</summary>
        double quadSize;

        public RstatLineTracer(RStatSystem system)
        {
            System = system;
        }

        /// <summary>Selects the stress field at the given layer and averages it at the nodes.</summary>
        public void SetToStressTensor(double layer)
        {
            Layer = layer;
            nodeTensor = System.Nodes.Select(n => new double[3, 3]).ToArray();
            var count = new int[System.Nodes.Count];
            var t = new TensorSym();
            var es = new EigenSystem2D();
            foreach (StatShellQuad q in System.Quads)
            {
                q.GetStressTensor(ref t, layer, ref es);
                C_vector[] e = { q.Csys.Ex, q.Csys.Ey };
                double[,] s = { { t.xx, t.xy }, { t.xy, t.yy } };
                foreach (StatNode n in q.Node.Distinct())
                {
                    count[n.id]++;
                    for (int i = 0; i < 3; i++)
                    {
                        for (int j = 0; j < 3; j++)
                        {
                            for (int a = 0; a < 4; a++) nodeTensor[n.id][i, j] += s[a / 2, a % 2] * e[a / 2][i] * e[a % 2][j];
                        }
                    }
                }
            }
            for (int k = 0; k < count.Length; k++)
            {
                for (int i = 0; i < 9 && count[k] > 0; i++) nodeTensor[k][i / 3, i % 3] /= count[k];
            }
        }

        /// <summary>
        /// Line along principal direction 0 or 1 through the seed (on a quad, or off its plane by at most half its
        /// size), both ways, in midpoint steps of a quarter of the local quad size, at most maxSteps in all; it ends
        /// where it leaves the shells or the stress vanishes. Null if no step can be made.
        /// </summary>
        public Polyline TracePolyline(Point3d seed, int direction, int maxSteps)
        {
            if (nodeTensor == null) SetToStressTensor(Layer);
            C_vector p = seed.ToCVector();
            C_vector d0 = Direction(ref p, direction, null);
            if (d0 == null) return null;
            List<Point3d> back = Trace(p, direction, -d0, maxSteps / 2);
            back.Reverse();
            back.Add(p.ToPoint3d());
            back.AddRange(Trace(p, direction, d0, maxSteps - maxSteps / 2));
            return back.Count < 2 ? null : new Polyline(back);
        }

        /// <summary>Points of up to steps midpoint steps from p, first along prev.</summary>
        List<Point3d> Trace(C_vector p, int direction, C_vector prev, int steps)
        {
            var pts = new List<Point3d>();
            for (int i = 0; i < steps; i++)
            {
                double h = 0.25 * quadSize;
                C_vector k1 = Direction(ref p, direction, prev);
                if (k1 == null) break;
                C_vector mid = p + k1 * (0.5 * h);
                C_vector k2 = Direction(ref mid, direction, k1);
                if (k2 == null) break;
                p = p + k2 * h;
                if (Direction(ref p, direction, k2) == null) break;
                pts.Add(p.ToPoint3d());
                prev = k2;
            }
            return pts;
        }

        /// <summary>
        /// Unit principal direction at p, turned to agree with prev; p is moved onto the plane of the quad that
        /// holds it (and quadSize set to that quad's size). Null when no quad holds p or the stress there is zero.
        /// </summary>
        C_vector Direction(ref C_vector p, int direction, C_vector prev)
        {
            foreach (StatShellQuad q in System.Quads)
            {
                CCoordSystem c = q.Csys;
                C_vector d = p - q.Centre;
                double size = Math.Sqrt(q.Area), x = d * c.Ex, y = d * c.Ey, r = 0, s = 0;
                if (Math.Abs(d * c.Ez) > 0.5 * size) continue;
                double[] lx = q.Node.Select(n => (n.p - q.Centre) * c.Ex).ToArray(), ly = q.Node.Select(n => (n.p - q.Centre) * c.Ey).ToArray();
                var N = new double[4];
                for (int it = 0; it < 20; it++)
                {
                    // Newton on x(r, s) = x for the bilinear map of the corners.
                    double fx = -x, fy = -y, xr = 0, xs = 0, yr = 0, ys = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        double ri = i == 0 || i == 3 ? -1 : 1, si = i < 2 ? -1 : 1;
                        N[i] = (1 + ri * r) * (1 + si * s) / 4;
                        fx += N[i] * lx[i];
                        fy += N[i] * ly[i];
                        xr += ri * (1 + si * s) / 4 * lx[i];
                        yr += ri * (1 + si * s) / 4 * ly[i];
                        xs += si * (1 + ri * r) / 4 * lx[i];
                        ys += si * (1 + ri * r) / 4 * ly[i];
                    }
                    double det = xr * ys - xs * yr;
                    if (det == 0) break;
                    r -= (ys * fx - xs * fy) / det;
                    s -= (xr * fy - yr * fx) / det;
                }
                if (!(Math.Abs(r) <= 1 + 1e-9 && Math.Abs(s) <= 1 + 1e-9)) continue;
                p = p - c.Ez * (d * c.Ez);
                quadSize = size;
                var T = new double[3, 3];
                for (int i = 0; i < 4; i++)
                {
                    for (int k = 0; k < 9; k++) T[k / 3, k % 3] += N[i] * nodeTensor[q.Node[i].id][k / 3, k % 3];
                }
                C_vector[] e = { c.Ex, c.Ey };
                double[] t = new double[4];
                for (int a = 0; a < 4; a++)
                {
                    for (int k = 0; k < 9; k++) t[a] += e[a / 2][k / 3] * T[k / 3, k % 3] * e[a % 2][k % 3];
                }
                if (t[0] == 0 && t[1] == 0 && t[3] == 0) return null;
                var es = new EigenSystem2D();
                new TensorSym(t[0], t[1], t[3]).BuildEigenSystem(ref es, c);
                C_vector v = es.VectorGlobal[direction];
                return prev != null && v * prev < 0 ? -v : v;
            }
            return null;
        }
    }
}
