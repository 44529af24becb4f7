using System;
using System.Collections.Generic;
using Rhino.Geometry;
using SawapanStatica;

namespace SawapanStatRhino
{
    /// <summary>
    /// Reparameterisation of a triangle mesh along a direction field: Build, RemoveOrphanVertices,
    /// set the properties, ReconstructField, Solve; then read the outputs.
    /// </summary>
    public class RReparam : C_Mesh<RVertex, RFacet, RHalfEdge, REdge, object>
    {
        /// <summary>Multiplies the pattern frequency: higher values give denser patterns.</summary>
        public double OmegaMultiplier { get; set; } = 1.0;

        /// <summary>Scale the field to reflect divergence and convergence of lines.</summary>
        public bool ScaleField { get; set; } = true;

        /// <summary>Smoothing factor, 0 = disabled.</summary>
        public double SmoothingFactor { get; set; }

        /// <summary>Smoothing modulo.</summary>
        public int SmoothingModulo { get; set; } = 1;

        /// <summary>Density of the extracted net (1..20).</summary>
        public int NetDensity { get; set; } = 1;

        /// <summary>
        /// Builds the mesh from points v, flat triangles f and per-vertex directions k (k may be
        /// null). lambda holds per-vertex integration factors (null: derived from the mesh);
        /// useLambda selects integration factors for inhomogeneous meshes.
        /// </summary>
        public void Build(List<C_vector> v, List<int> f, List<C_vector> k, List<double> lambda, bool useLambda)
        {
            throw new NotImplementedException();
        }

        /// <summary>Removes the vertices that no triangle uses.</summary>
        public void RemoveOrphanVertices()
        {
            throw new NotImplementedException();
        }

        /// <summary>Computes each vertex's D.KScaled from the input field and the properties.</summary>
        public void ReconstructField()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Solves for the parameters, then relaxes them for iterations steps. The only caller
        /// passes resume = false, seedVertex = 0.
        /// </summary>
        public void Solve(bool resume, int seedVertex, int iterations)
        {
            throw new NotImplementedException();
        }

        /// <summary>The iso-curves of the parameters.</summary>
        public List<Polyline> GetPolylines()
        {
            throw new NotImplementedException();
        }

        /// <summary>The mesh with the parameters as texture coordinates.</summary>
        public Mesh GetMesh()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Maps pattern segments and points given in parameter space onto the surface, appending
        /// to segmentsOut and pointsOut.
        /// </summary>
        public void RMapSegments(List<PatternSegment> segmentsIn, List<PatternSegment> segmentsOut,
            List<C_vector> pointsIn, List<C_vector> pointsOut)
        {
            throw new NotImplementedException();
        }

        /// <summary>Appends one plane and one scale per quad-grid vertex.</summary>
        public void GetQuadVertexPlanes(List<double> scales, List<Plane> planes)
        {
            throw new NotImplementedException();
        }

        /// <summary>The quad mesh of the parameter grid (holes where the grid collapses).</summary>
        public Mesh GetQuadMesh()
        {
            throw new NotImplementedException();
        }
    }
}
