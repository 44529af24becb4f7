/*
 * Grasshopper component that builds a direction field over a mesh from nearby curves and points,
 * then hands it to its base class's shared reparameterization step. Each mesh vertex gets a local
 * frame from its normal. Every curve adds its tangent at the closest point, and every point adds
 * the unit direction toward itself, each weighted by exp(-blending·d²) of the distance d. Each
 * vertex's accumulated value is turned into an eigen system, whose first global eigenvector
 * becomes that vertex's field vector. The same vectors go both to RepSolveInstance and to the
 * field output.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using System.Windows.Forms;

using SawapanStatRhino;
using SawapanStatica;
using Grasshopper.Kernel.Types;

namespace Millipede
{
    public class MillC_GeomDistancePattern : ReparamTypeComponent
    {
        public MillC_GeomDistancePattern()
            : base(
            "Distance Pattern",
            "Distance Pattern",
            "Distance Pattern",
            "Millipede", "Parameterization")
        {
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;

            }
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("mesh", "mesh", "mesh", GH_ParamAccess.item);
            pManager.AddGenericParameter("Geometry", "Geom", "Geometry", GH_ParamAccess.list);
            pManager.AddNumberParameter("Blending", "Blending", "Blending", GH_ParamAccess.item, 1.0);

            this.RepRegisterInputParams(pManager);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddVectorParameter("field", "field", "field", GH_ParamAccess.list);

            this.RepRegisterOutputParams(pManager);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh mesh = new Mesh();
            List<GH_ObjectWrapper> goo = new List<GH_ObjectWrapper>();
            double blending = 1.0;

            if (!DA.GetData(0, ref mesh)) { return; }
            if (!DA.GetDataList(1, goo)) { return; }
            if (!DA.GetData(2, ref blending)) { return; }

            // The mesh is triangulated before normals and frames are built, and this changed face
            // list is what RepSolveInstance receives.
            mesh.Faces.ConvertQuadsToTriangles();

            // build a list of tvexes
            List<Tvex> tvexes = new List<Tvex>();

            // Vertex normals are computed here because each vertex frame below is built from them.
            mesh.FaceNormals.ComputeFaceNormals();
            mesh.Normals.ComputeNormals();

            // convert mesh into a list of tvexes
            for (int i=0; i<mesh.Vertices.Count; i++)
            {
                Tvex tvex = new Tvex();
                tvex.p = mesh.Vertices[i];
                // A plane built from only an origin and a normal gets perpendicular X and Y axes
                // chosen by Rhino; those axes become the vertex's local coordinate system.
                Plane p = new Plane(mesh.Vertices[i], mesh.Normals[i]);
                tvex.sys = new CCoordSystem(p.Origin.ToCVector(), p.XAxis.ToCVector(), p.YAxis.ToCVector(), p.ZAxis.ToCVector());
                tvexes.Add(tvex);
            }

            // add torque to tvexes coming from all curves
            for (int i = 0; i < goo.Count; i++)
            {
                // Curves are tested first and the continue skips the point test; geometry that is
                // neither a curve nor a point adds nothing.
                if ((goo[i].Value as GH_Curve)!=null)      
                {
                    Rhino.Geometry.Curve curve = (goo[i].Value as GH_Curve).Value;

                    for (int j=0; j<tvexes.Count; j++)
                    {
                        double param = 0;
                        curve.ClosestPoint(tvexes[j].p, out param);
                        Point3d closest = curve.PointAt(param);

                        Vector3d dist = closest - tvexes[j].p;
                        double len = dist.Length;
                        dist.Unitize();

                        Vector3d t = curve.TangentAt(param);

                        // Weight example: with blending 1 and a distance of 2, the tangent is
                        // added with weight exp(-4) ≈ 0.018, while at distance 0 the weight is 1.
                        tvexes[j].AddVector(t, Math.Exp(-1.0 * blending * len * len));
                    }

                    continue;
                }

                if ((goo[i].Value as GH_Point) != null)
                {
                    Point3d point = (goo[i].Value as GH_Point).Value;

                    for (int j = 0; j < tvexes.Count; j++)
                    {
                        Vector3d dist = point - tvexes[j].p;
                        double len = dist.Length;
                        dist.Unitize();

                        // Points add the unit vector from the vertex toward the point with the
                        // same Gaussian falloff; a larger blending value makes the influence die
                        // off faster.
                        tvexes[j].AddVector(dist, Math.Exp(-1.0 * blending * len * len));
                    }

                    continue;

                }

            }

            List<Vector3d> vectors = new List<Vector3d>();
            List<C_vector> cvectors = new List<C_vector>();
            // One eigen system object is reused for every vertex and refilled by BuildEigenSystem.
            EigenSystem2D temp_eigensys = new EigenSystem2D();

            // convert vectors to XYZ in global coordinates and push the result out
            for (int i = 0; i < tvexes.Count; i++)
            {
                tvexes[i].t.BuildEigenSystem(ref temp_eigensys, tvexes[i].sys);

                // Only the first global eigenvector is kept; cvectors and vectors stay
                // index-aligned with the mesh vertices.
                cvectors.Add(temp_eigensys.VectorGlobal[0]);
                vectors.Add(cvectors[i].ToVector3d());
            }

            RepSolveInstance(DA, mesh, cvectors);
            
            DA.SetDataList(0, vectors);
        }
        #region I/O settings
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{ce8bda6c-fec2-4abb-b12d-e381a56dd36d}");
            }
        }
        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.RepDistancePattern;
            }
        }
        #endregion
    }
    
}
