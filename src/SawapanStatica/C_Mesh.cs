using System;
using System.Collections.Generic;

namespace SawapanStatica
{
    /// <summary>
    /// Half-edge mesh of vertices TV, facets TF, half-edges TH and edges TE; TO is a free
    /// payload type (object wherever it is used).
    /// </summary>
    public class C_Mesh<TV, TF, TH, TE, TO>
        where TV : RVertex, new() where TF : RFacet, new() where TH : RHalfEdge, new() where TE : REdge, new()
    {
        public List<TV> Vertices { get; } = new List<TV>();
        public List<TF> Faces { get; } = new List<TF>();
        public List<TH> HalfEdges { get; } = new List<TH>();
        public List<TE> Edges { get; } = new List<TE>();

        /// <summary>
        /// Builds the mesh from points and flat triangle index triples: one vertex per point (in
        /// order, unused points included) and one facet per triple (in order).
        /// </summary>
        public void CreateHalfEdgeDS(List<C_vector> points, List<int> triangles)
        {
            Vertices.Clear(); Faces.Clear(); HalfEdges.Clear(); Edges.Clear();
            for (int i = 0; i < points.Count; i++) Vertices.Add(new TV { Index = i, P = points[i] });
            var open = new Dictionary<(int, int), TH>();
            for (int t = 0; t + 2 < triangles.Count; t += 3)
            {
                var f = new TF { Index = Faces.Count };
                Faces.Add(f);
                var h = new TH[3];
                for (int c = 0; c < 3; c++)
                {
                    h[c] = new TH { Vertex = Vertices[triangles[t + c]], Facet = f };
                    h[c].Vertex.Out.Add(h[c]);
                    HalfEdges.Add(h[c]);
                }
                f.H = h[0];
                for (int c = 0; c < 3; c++)
                {
                    h[c].Next = h[(c + 1) % 3];
                    int a = triangles[t + c], b = triangles[t + (c + 1) % 3];
                    if (open.TryGetValue((b, a), out TH tw) && tw.Twin == null)
                    {
                        h[c].Twin = tw; tw.Twin = h[c]; h[c].Edge = tw.Edge;
                    }
                    else
                    {
                        var e = new TE { H = h[c] };
                        Edges.Add(e);
                        h[c].Edge = e;
                    }
                    open[(a, b)] = h[c];
                }
                f.UpdateGeometry();
            }
            foreach (var v in Vertices) v.UpdateNormal();
        }

        /// <summary>A straight segment from p0 to p1.</summary>
        public class PatternSegment
        {
            public C_vector p0;
            public C_vector p1;

            public PatternSegment(C_vector p0, C_vector p1)
            {
                this.p0 = p0;
                this.p1 = p1;
            }
        }

        /// <summary>Principal directions of a tensor: K[0] the first, K[1] the second.</summary>
        public class TensorEigenSystem
        {
            public C_vector[] K = new C_vector[2];

            public void Zero()
            {
                K[0] = new C_vector(0, 0, 0);
                K[1] = new C_vector(0, 0, 0);
            }
        }
    }

    /// <summary>The mesh of vertices, facets, half-edges and edges used for tensor fields.</summary>
    public class MeshObj : C_Mesh<RVertex, RFacet, RHalfEdge, REdge, object>
    {
    }

    public class RVertex
    {
        /// <summary>Position in the vertex list.</summary>
        public int Index;
        /// <summary>Position.</summary>
        public C_vector P;
        /// <summary>Unit vertex normal (zero when no facet uses the vertex).</summary>
        public C_vector Normal = new C_vector(0, 0, 0);
        /// <summary>The half-edges that start here.</summary>
        public List<RHalfEdge> Out = new List<RHalfEdge>();
        /// <summary>Direction field data of the reparameterisation.</summary>
        public RDirection D = new RDirection();
        /// <summary>Principal directions interpolated from the adjacent facets.</summary>
        public C_Mesh<RVertex, RFacet, RHalfEdge, REdge, object>.TensorEigenSystem Tensor =
            new C_Mesh<RVertex, RFacet, RHalfEdge, REdge, object>.TensorEigenSystem();

        /// <summary>Area-weighted normal of the adjacent facets.</summary>
        public void UpdateNormal()
        {
            Normal = new C_vector(0, 0, 0);
            foreach (var h in Out) Normal += h.Facet.CoordSystem.Ez * h.Facet.Area;
            Normal.Normalize();
        }

        /// <summary>A tangent frame at the vertex: Ez the normal, Ex the global axis least along it, projected.</summary>
        public CCoordSystem Frame()
        {
            C_vector a = Math.Abs(Normal.x) < 0.9 ? new C_vector(1, 0, 0) : new C_vector(0, 1, 0);
            C_vector ex = a - Normal * (a * Normal);
            ex.Normalize();
            return new CCoordSystem(P, ex, C_vector.Cross(Normal, ex), Normal);
        }

        /// <summary>
        /// Averages the adjacent facet tensors (area-weighted, in the vertex frame) into Tensor:
        /// K[i] is the i-th principal direction times its principal value, in global coordinates.
        /// </summary>
        public void InterpolateTensor()
        {
            Tensor.Zero();
            if (Out.Count == 0) return;
            CCoordSystem sys = Frame();
            var sum = new TensorSym();
            TensorSym t = null;
            double area = 0;
            foreach (var h in Out) area += h.Facet.Area;
            foreach (var h in Out)
            {
                double w = area > 0 ? h.Facet.Area / area : 1.0 / Out.Count;
                h.Facet.Tensor.ChangeBasis(h.Facet.CoordSystem, sys, ref t);
                sum.Set(sum.xx + t.xx * w, sum.xy + t.xy * w, sum.yy + t.yy * w);
            }
            var es = new EigenSystem2D();
            sum.BuildEigenSystem(ref es, sys);
            for (int i = 0; i < 2; i++) Tensor.K[i] = es.VectorGlobal[i] * es.Values[i];
        }
    }

    public class RFacet
    {
        /// <summary>Position in the facet list.</summary>
        public int Index;
        /// <summary>The first half-edge; H, H.Next, H.Next.Next run round the triangle.</summary>
        public RHalfEdge H;
        /// <summary>Triangle area.</summary>
        public double Area;
        /// <summary>The facet's tensor, in CoordSystem.</summary>
        public TensorSym Tensor = new TensorSym();
        /// <summary>The triangle's local frame: origin the centroid, Ex along the first edge, Ez the normal.</summary>
        public CCoordSystem CoordSystem;

        /// <summary>The three corner vertices in order.</summary>
        public RVertex this[int c] { get { return (c == 0 ? H : c == 1 ? H.Next : H.Next.Next).Vertex; } }

        /// <summary>Sets Area and CoordSystem from the corner positions.</summary>
        public void UpdateGeometry()
        {
            C_vector a = this[0].P, b = this[1].P, c = this[2].P;
            C_vector ez = C_vector.Cross(b - a, c - a), ex = b - a;
            Area = 0.5 * ez.Normalize();
            ex.Normalize();
            CoordSystem = new CCoordSystem((a + b + c) / 3, ex, C_vector.Cross(ez, ex), ez);
        }
    }

    /// <summary>A half-edge: it starts at Vertex, runs round Facet to Next; Twin is the opposite one (null on a border).</summary>
    public class RHalfEdge
    {
        public RVertex Vertex;
        public RFacet Facet;
        public RHalfEdge Next;
        public RHalfEdge Twin;
        public REdge Edge;
    }

    /// <summary>An edge: one of its half-edges (H.Twin the other, if any).</summary>
    public class REdge
    {
        public RHalfEdge H;
        /// <summary>The parameterisation is cut along this edge.</summary>
        public bool Cut;
    }

    /// <summary>Per-vertex direction record of the reparameterisation.</summary>
    public class RDirection
    {
        /// <summary>Unit tangent direction of the line field (zero while unknown).</summary>
        public C_vector K = new C_vector(0, 0, 0);
        /// <summary>Scaled target directions (global, tangent): [0] along the field, [1] across it.</summary>
        public C_vector[] KScaled = new C_vector[2];
    }
}
