using System;
using System.Collections.Generic;

namespace SawapanStatica
{
    /// <summary>
    /// Half-edge mesh of vertices TV, facets TF, half-edges TH and edges TE; TO is a free
    /// payload type (object wherever it is used).
    /// </summary>
    public class C_Mesh<TV, TF, TH, TE, TO>
    {
        public List<TV> Vertices { get; } = new List<TV>();
        public List<TF> Faces { get; } = new List<TF>();

        /// <summary>
        /// Builds the mesh from points and flat triangle index triples: one vertex per point (in
        /// order, unused points included) and one facet per triple (in order).
        /// </summary>
        public void CreateHalfEdgeDS(List<C_vector> points, List<int> triangles)
        {
            throw new NotImplementedException();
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
        /// <summary>Position.</summary>
        public C_vector P;
        /// <summary>Unit vertex normal.</summary>
        public C_vector Normal;
        /// <summary>Direction field data of the reparameterisation.</summary>
        public RDirection D = new RDirection();
        /// <summary>Principal directions interpolated from the adjacent facets.</summary>
        public C_Mesh<RVertex, RFacet, RHalfEdge, REdge, object>.TensorEigenSystem Tensor =
            new C_Mesh<RVertex, RFacet, RHalfEdge, REdge, object>.TensorEigenSystem();

        /// <summary>Averages the adjacent facet tensors into Tensor (principal directions).</summary>
        public void InterpolateTensor()
        {
            throw new NotImplementedException();
        }
    }

    public class RFacet
    {
        /// <summary>The facet's tensor, in CoordSystem.</summary>
        public TensorSym Tensor = new TensorSym();
        /// <summary>The triangle's local frame.</summary>
        public CCoordSystem CoordSystem;
    }

    /// <summary>A half-edge; its links come with CreateHalfEdgeDS.</summary>
    public class RHalfEdge
    {
    }

    /// <summary>An edge (a pair of half-edges); its links come with CreateHalfEdgeDS.</summary>
    public class REdge
    {
    }

    /// <summary>Per-vertex direction record of the reparameterisation.</summary>
    public class RDirection
    {
        /// <summary>Scaled target directions (global, tangent): [0] along the field, [1] across it.</summary>
        public C_vector[] KScaled = new C_vector[2];
    }
}
