/*
 * Grasshopper component that solves a sparse linear system A X = B. Matrix entries arrive as
 * points holding row, column and value, and fixed unknowns arrive as points holding index and
 * value. SolveInstance sizes the solver from the length of B, fills in the right-hand side, the
 * entries and the locked values, builds the sparse matrix and calls the Pardiso solve before
 * reading X. The class also holds a C_eigensystemRSymD field and a private RunScript helper that
 * assembles a dense mesh Laplacian and passes it to that eigen solver.
 */
using System;
using System.Collections.Generic;

using Sawapansolversnet;
using GH = Grasshopper;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

using SawapanStatRhino;
using SawapanStatica;
using MillipedeShared;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;


namespace Millipede
{
    public class MillC_UtilSparseSolver : GH_Component
    {
        private C_eigensystemRSymD esys = new C_eigensystemRSymD();
        public MillC_UtilSparseSolver()
            : base("Sparse System Solver", "Sparse Solver",
                "Solver for Sparse Linear Systems A X = B",
                "Millipede","Utilities")
        {
            
        }
        public override void CreateAttributes()
        {
            MillC_UICapsule at = new MillC_UICapsule(this);
            Attributes = at;
        }
        protected override void RegisterInputParams(GH.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Matrix Entries", "Matrix", "Matrix A entries as points [i,j,value]", 
                GH_ParamAccess.list);
            pManager.AddNumberParameter("B Vector", "B", "Right Hand Sidevector B", GH_ParamAccess.list);
            pManager.AddPointParameter("Boundary Conditions", "BC", "Fixed values [i, value, 0.0]", 
                GH_ParamAccess.list);
            pManager[2].Optional = true;
        }
        protected override void RegisterOutputParams(GH.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Solution", "X", "Solution of linear system", GH_ParamAccess.list);
        }
        
        private void RunScript(Mesh  m, int EigenModes, ref object A, ref object B)
        {
            // Triangulating first lets every face be handled through its A, B and C vertices; a
            // quad's D vertex is never read.
            m.Faces.ConvertQuadsToTriangles();

            int n = m.Vertices.Count;
            double[] valuedEntries = new double[n*n];
            double[] areas = new double[n];
            for (int i = 0; i < valuedEntries.Length; ++i) valuedEntries[i] = 0.0;
            for (int i = 0; i < areas.Length; ++i) areas[i] = 0.0;

            Point3d[] vertices = new Point3d[3];
            Vector3d[] edgevectors = new Vector3d[3];
            int[] vids = new int[3];

            for (int i = 0; i < m.Faces.Count; ++i)
            {
                vertices[0] = new Point3d(m.Vertices[m.Faces[i].A]);
                vertices[1] = new Point3d(m.Vertices[m.Faces[i].B]);
                vertices[2] = new Point3d(m.Vertices[m.Faces[i].C]);

                vids[0] = m.Faces[i].A; vids[1] = m.Faces[i].B; vids[2] = m.Faces[i].C;

                edgevectors[0] = (vertices[2] - vertices[1]);
                edgevectors[1] = (vertices[0] - vertices[2]);
                edgevectors[2] = (vertices[1] - vertices[0]);

                // Half the length of the cross product of two edges is the triangle area, and each
                // of the three vertices receives a third of it as its lumped area.
                double area = Vector3d.CrossProduct(edgevectors[0], edgevectors[1]).Length * 0.5;

                areas[vids[0]] += area / 3.0;
                areas[vids[1]] += area / 3.0;
                areas[vids[2]] += area / 3.0;

                area = 1.0 / area;
                for (int j = 0; j < 3; ++j)
                {
                    int n0 = j, n1 = (j + 1) % 3;

                    Vector3d vp = edgevectors[n0], vq = edgevectors[n1];


                    // Negating vp makes both edges point away from the vertex opposite edge (n0,
                    // n1). The negated dot product is then the cosine at that corner times the
                    // edge lengths, and the square root is the matching sine term. So mul is -0.5
                    // times the cotangent of that opposite angle, added symmetrically to both
                    // entries.
                    double num = -(vp*vq);
                    double mul = -0.5 * num / Math.Sqrt(vp.SquareLength * vq.SquareLength - num*num);

                    valuedEntries[vids[n0] * n + vids[n1]] += mul;
                    valuedEntries[vids[n1] * n + vids[n0]] += mul;
                }

            }

            for (int i = 0; i < n; ++i)
            {
                int diag = i * n + i;
                for (int j = 0; j < n; ++j)
                {
                    if (j != i)
                    {
                        // Off-diagonal weights are scaled by 1/sqrt(Ai*Aj) for a symmetric area
                        // normalization. The diagonal starts at zero, because the face loop never
                        // writes it, and is set to minus the sum of its row's scaled
                        // off-diagonals, so every row sums to zero.
                        valuedEntries[i * n + j] *= 1.0 / Math.Sqrt(areas[j] * areas[i]);
                        valuedEntries[diag] -= valuedEntries[i * n + j];
                    }
                }
            }

            esys.CalculateEigenSystem(valuedEntries, n, EigenModes);

            for (int i = 0; i < n; ++i)
            {
                double len = 0.0;
                for (int j = 0; j < n; ++j)
                {
                    len += valuedEntries[i * n + j] * valuedEntries[i * n + j];
                }
                if (len != 0)
                {
                    len = 1.0 / len;
                    for (int j = 0; j < n; ++j) valuedEntries[i * n + j] *= len;
                }
            }
            List<double[]> Vectors = new List<double[]>();
            Vectors.Add(esys.EigenVectors);
            

            A = Vectors;
            B = n;
        } 

        protected override void SolveInstance(GH.Kernel.IGH_DataAccess DA)
        {
            List<Point3d> A = new List<Point3d>();
            List<double> B = new List<double>();
            List<Point3d> BC = new List<Point3d>();
            int n = 0;
            SparseSolver solver = new SparseSolver();



            if (!DA.GetDataList<Point3d>(0, A)) return;
            if (!DA.GetDataList<double>(1, B)) return;
            // The system size comes only from the length of B; matrix and condition indices are
            // not checked against it here.
            n = B.Count;
           
            DA.GetDataList<Point3d>(2, BC);

            solver.Initialize(n);
            for (int i = 0; i < n; ++i) solver.B[i] = B[i];
            // Each point's X and Y are truncated to unsigned row and column indices, and Z is the
            // value: the point (2, 5, 3.5) places 3.5 at row 2, column 5.
            for (int i = 0; i < A.Count; ++i) { solver.AddValue((uint)A[i].X, (uint)A[i].Y, A[i].Z); }
            // Locked variables use X as the index and Y as the fixed value; Z is ignored.
            for (int i = 0; i < BC.Count; ++i) solver.LockVariableValue((uint)BC[i].X, BC[i].Y);

            // The matrix is assembled only after all entries and locks have been added, and the
            // solve must follow assembly before X is read.
            solver.BuildSparseMatrix();
            solver.CallPardisoSolver();
            List<double> X = new List<double>();
            X.AddRange(solver.X);
            DA.SetDataList(0, X);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("7000cb0e-0250-446e-acd0-5970b7dc9d00"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.sparse; }
        }
    }

}
