using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

using MillipedeShared;

namespace Millipede
{
    /// <summary>
    /// Smooths a mesh toward a minimal surface, with optional relaxation and fixed boundary or additional vertices.
    /// </summary>
    public class MillC_GeomMinisurf : GH_Component
    {
        public MillC_GeomMinisurf()
            : base("Minimal Surface", "MiniSrf",
                "Mesh Surface Minimizer",
                "Millipede", "Geometry")
        {
        }

        public override void CreateAttributes()
        {
            Attributes = new MillC_UICapsule(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("InputMesh", "m", "Input Mesh", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Iterations", "iter", "Number of iterations", GH_ParamAccess.item, 4);
            pManager.AddNumberParameter("MeanStep", "dt", "Smoothing step", GH_ParamAccess.item, 0.04);
            pManager.AddNumberParameter("RelaxStep", "dr", "Relaxation step", GH_ParamAccess.item, 0.00);
            pManager.AddBooleanParameter("fixboundaries", "fixb", "fix all boundary vertices", GH_ParamAccess.item, true);
            pManager.AddPointParameter("fixedVertices", "fixedv", "additional fixed points", GH_ParamAccess.list);

            // Index 5 is the fixed-point list. Making it optional lets the component solve with
            // nothing connected there.
            Params.Input[5].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("OutputMesh", "mout", "Output Mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh input = null;
            int iter = 4;
            double dt = 0.1;
            double dr = 0.1;
            bool fixboundaries = false;
            List<Point3d> fixedp = new List<Point3d>();

            if (!DA.GetData(0, ref input))
                return;
            if (!DA.GetData(1, ref iter))
                return;
            if (!DA.GetData(2, ref dt))
                return;
            if (!DA.GetData(3, ref dr))
                return;
            if (!DA.GetData(4, ref fixboundaries))
                return;

            // An empty fixed-point list is fine. The smoothing call below scales both steps by
            // 0.1, so a MeanStep of 0.04 becomes 0.004.
            DA.GetDataList(5, fixedp);

            //perform the smoothing
            Mesh outmesh = SmoothMesh(input, iter, dt * 0.1, dr * 0.1, fixboundaries, fixedp);

            DA.SetData(0, outmesh);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.minimesh; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{2558252d-32db-4850-8407-6930383d8ec2}"); }
        }

        #region Meshfunc
        /// <summary>
        /// Simple minimal surface mesh smoothing.
        /// The concept is based on mean curvature smoothing. Each triangle is considered as target for a smaller parallel triangle such that the distances for all incident triangles to all incident vertices is minimized. The total distance forces experienced by a vertex causes a smooting move in the direction of the total triangle normals.
        /// </summary>
        /// <param name="_ms">The mesh to be smoothed</param>
        /// <param name="_iter">The nr of maximum iterations</param>
        /// <param name="_dt">The mean curvature smoothing parameter</param>
        /// <param name="_dr">The relaxation smoothing parameter</param>
        /// <param name="_fixboundaries">Sets if boundary vertices should be fixed</param>
        /// <param name="_fixedp">Offers the option to provide a list of points that should be fixed regardless of _fixboundaries setting</param>
        /// <returns>The mesh with smoothed geometry but unchanged topology</returns>
        public static Mesh SmoothMesh(Mesh _ms,
                                      int _iter,
                                      double _dt,
                                      double _dr,
                                      bool _fixboundaries = true,
                                      List<Point3d> _fixedp = null)
        {
            int i, j, k;
            // The vertex count comes from the original mesh. Splitting quads adds faces but no
            // vertices, so indices into p stay valid for both meshes.
            int nV = _ms.Vertices.Count;

            Point3d[] p = new Point3d[nV];
            Vector3d[] dx = new Vector3d[nV];
            Vector3d[] dr = new Vector3d[nV];
            double[] A = new double[nV];

            //point and face normal for mesh
            Mesh ms = _ms.DuplicateMesh();

            // The face loops read only A, B and C, so quads must be split into triangles first.
            ms.Faces.ConvertQuadsToTriangles();

            for (i = 0; i < nV; i++)
            {
                p[i] = new Point3d(ms.Vertices[i].X, ms.Vertices[i].Y, ms.Vertices[i].Z);
                dx[i] = new Vector3d(0.0, 0.0, 0.0);
                dr[i] = new Vector3d(0.0, 0.0, 0.0);
                A[i] = 0.0;
            }
            
            bool[] isFixed;  // flag to mark vertices that stay fixed
            // A true entry means the vertex is held in place. With boundaries fixed, every
            // naked-edge vertex starts out true.
            if (_fixboundaries)
            {
                isFixed = ms.GetNakedEdgePointStatus();
            } else
            {
                isFixed = new bool[nV];
                for (i = 0; i < isFixed.Length; i++ )
                {
                    isFixed[i] = false;
                }
            }

            // additional fixed points, and redundant fixes carry no problems
            if (_fixedp != null && _fixedp.Count > 0)
            {
                // A vertex is also fixed when a supplied point lies within 0.0001 of its starting
                // position. One point can fix several coincident vertices.
                for (j = 0; j < _fixedp.Count; j++)
                {
                    for (i = 0; i < nV; i++)
                    {
                        if (isFixed[i])
                        {
                            continue;
                        }
                        else if (_fixedp[j].DistanceTo(p[i]) < 0.0001)
                        {
                            isFixed[i] = true;
                        }
                    }
                }
            }

            int a = 0; int b = 0; int c = 0;
            Vector3d ns = new Vector3d();
            Vector3d ms0 = new Vector3d();
            Vector3d ms1 = new Vector3d();
            Vector3d cn = new Vector3d();

            double cota1 = 0.0;
            double cota2 = 0.0;
            double cota3 = 0.0;
            double l2sum = 0.0;
            double l2inv = 0.0;

            // A zero or negative relaxation step takes the second branch, which leaves out the
            // neighbour-average term. Apart from that, both branches are identical.
            if (_dr > 0.0)
            {
                // main smoothing iteration
                for (k = 0; k < _iter; k++)
                {
                    // evaluate all triangles

                    for (i = 0; i < ms.Faces.Count; i++)
                    {
                        // get indices of triangle vertices
                        a = ms.Faces.GetFace(i).A;
                        b = ms.Faces.GetFace(i).B;
                        c = ms.Faces.GetFace(i).C;

                        ns = p[b] - p[a];
                        ms0 = p[c] - p[b];
                        ms1 = p[a] - p[c];

                        cn = Vector3d.CrossProduct(ms0, ns);
                        // The length of cn is twice the triangle area. A zero-area triangle has no
                        // angles to weigh by, so it adds no cotangent terms.
                        l2sum = cn.Length;
                        l2inv = l2sum > 0.0 ? 1.0 / l2sum : 0.0;

                        // These are the cotangents of the angles at a, b and c. For a=(0,0,0),
                        // b=(1,0,0) and c=(0,1,0), |cn| is 1, cota1 is 0 (90°), and cota2 and
                        // cota3 are both 1 (45°).
                        cota1 = -(ns * ms1) * l2inv;
                        cota2 = -(ms0 * ns) * l2inv;
                        cota3 = -(ms1 * ms0) * l2inv;

                        l2sum *= 0.5;

                        A[a] = A[a] + l2sum;
                        A[b] = A[b] + l2sum;
                        A[c] = A[c] + l2sum;

                        // This adds the two edge vectors leaving each vertex, pulling it toward
                        // the mean of its neighbours. For a this is (b-a)+(c-a).
                        dr[a] += ns;
                        dr[a] -= ms1;
                        dr[b] += ms0;
                        dr[b] -= ns;
                        dr[c] += ms1;
                        dr[c] -= ms0;

                        // Each edge is weighted by the cotangent of its opposite angle. Summed
                        // over both triangles sharing an edge, this gives the cotangent Laplacian
                        // along the mean curvature normal.
                        ns *= cota3;
                        ms0 *= cota1;
                        ms1 *= cota2;

                        dx[a] += ns;
                        dx[a] -= ms1;
                        dx[b] += ms0;
                        dx[b] -= ns;
                        dx[c] += ms1;
                        dx[c] -= ms0;
                    }

                    // Fixed vertices are skipped, so they keep their starting position through
                    // every iteration.
                    for (i = 0; i < nV; ++i)
                    {
                        if (isFixed[i])
                        {
                            continue;
                        }
                        else
                        {
                            p[i] += dx[i] * _dt;
                            p[i] += dr[i] * _dr;
                            // Accumulators are cleared after each move because every iteration
                            // rebuilds them from the updated positions.
                            A[i] = 0.0;
                            dx[i].X = 0.0;
                            dx[i].Y = 0.0;
                            dx[i].Z = 0.0;
                            dr[i].X = 0.0;
                            dr[i].Y = 0.0;
                            dr[i].Z = 0.0;
                        }
                    }
                }
            }
            else
            {
                // main smoothing iteration
                for (k = 0; k < _iter; k++)
                {
                    // evaluate all triangles

                    for (i = 0; i < ms.Faces.Count; i++)
                    {
                        // get indices of triangle vertices
                        a = ms.Faces.GetFace(i).A;
                        b = ms.Faces.GetFace(i).B;
                        c = ms.Faces.GetFace(i).C;

                        ns = p[b] - p[a];
                        ms0 = p[c] - p[b];
                        ms1 = p[a] - p[c];

                        cn = Vector3d.CrossProduct(ms0, ns);
                        l2sum = cn.Length;
                        l2inv = l2sum > 0.0 ? 1.0 / l2sum : 0.0;

                        cota1 = -(ns * ms1) * l2inv;
                        cota2 = -(ms0 * ns) * l2inv;
                        cota3 = -(ms1 * ms0) * l2inv;

                        l2sum *= 0.5;

                        A[a] = A[a] + l2sum;
                        A[b] = A[b] + l2sum;
                        A[c] = A[c] + l2sum;

                        ns *= cota3;
                        ms0 *= cota1;
                        ms1 *= cota2;

                        dx[a] += ns;
                        dx[a] -= ms1;
                        dx[b] += ms0;
                        dx[b] -= ns;
                        dx[c] += ms1;
                        dx[c] -= ms0;
                    }

                    for (i = 0; i < nV; ++i)
                    {
                        if (isFixed[i])
                        {
                            continue;
                        }
                        else
                        {
                            p[i] += dx[i] * _dt;
                            A[i] = 0.0;
                            dx[i].X = 0.0;
                            dx[i].Y = 0.0;
                            dx[i].Z = 0.0;
                        }
                    }
                }
            }
            //set back the smoothed vertices in the new mesh

            ms = _ms.DuplicateMesh();

            // Positions go into a fresh copy of the input, so the result keeps its original quads
            // and face order and only coordinates change. With _iter at 0 or below, the geometry
            // is returned unchanged.
            for (i = 0; i < nV; ++i)
            {
                ms.Vertices.SetVertex(i, p[i]);
            }

            // Normals are rebuilt because the copied ones no longer match the moved vertices.
            ms.UnifyNormals();
            ms.FaceNormals.ComputeFaceNormals();
            ms.Normals.ComputeNormals();

            return ms;
        }
        #endregion
    }
}
