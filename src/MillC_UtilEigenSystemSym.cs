/*
 * Computes eigenvalues and eigenvectors of a square matrix given as flat lists of numbers, using a
 * real symmetric solver when only the real part is supplied and a Hermitian solver when an
 * imaginary part is also wired. The two solver objects are fields, created once with the component
 * and reused on every solve. After solving, eigenvalues go out as a list and each eigenvector
 * becomes one branch of a tree of complex numbers, read from the solver's flat vector storage.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Sawapansolversnet;
using SawapanStatRhino;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System.Drawing;
using MillipedeShared;



namespace Millipede
{
    public class MillC_UtilEigenSystemSym : GH_Component
    {

        /// <summary>
        /// Kept across solves; each SolveInstance runs a Calculate call on one of them before
        /// reading its results.
        /// </summary>
        Sawapansolversnet.C_eigensystemRSymD eigenr = new Sawapansolversnet.C_eigensystemRSymD();
        Sawapansolversnet.C_eigensystemHermD eigenc = new Sawapansolversnet.C_eigensystemHermD();

        public MillC_UtilEigenSystemSym()
            : base("Symmetric EigenSystem", "EigenSystem", "Symmetric EigenSystem","Millipede", "Utilities")
        { 

        }

        public override void CreateAttributes()
        {
            m_attributes = new MillC_UICapsule(this);
        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Real Matrix", "ReMatrix", "Real Matrix", GH_ParamAccess.list);
            pManager.AddNumberParameter("Imag Matrix", "ImMatrix", "Imag Matrix", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Resolution", "Res", "Number of Columns in data", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Number of EigenVectors", "ENum", "Number of EigenVectors to Calculate [0 for all]", GH_ParamAccess.item, 0);

            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("EigenValues", "EigenValues", "EigenValues", GH_ParamAccess.list);
            pManager.Register_ComplexParam("EigenVectors", "EigenVectors", "EigenVectors", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<double> realMatrix = new List<double>();
            List<double> imagMatrix = new List<double>();

            if (!DA.GetDataList<double>(0, realMatrix)) { return; }
            // A list of zero or one value ends the solve without output.
            if (realMatrix.Count <= 1) { return; }
            
            int res = 0;
            if (!DA.GetData<int>(2, ref res)) { return; }

            int numEigenVectors = 0;
            if (!DA.GetData<int>(3, ref numEigenVectors)) { return; }

          


            List<double> EigenValues = new List<double>();
            GH_Structure<GH_ComplexNumber> eigenV = new GH_Structure<GH_ComplexNumber>();

            // The imaginary input is optional; GetDataList returning false for it selects the real
            // symmetric path, while any wired list, even one of all zeros, selects the Hermitian
            // path.
            if (!DA.GetDataList<double>(1, imagMatrix))
            {
                // An ENum of 0 requests the complete system; any other value is passed on as the
                // count to compute.
                if (numEigenVectors == 0)
                {
                    eigenr.CalculateCompleteEigenSystem(realMatrix, res);
                }
                else
                {
                    eigenr.CalculateEigenSystem(realMatrix, res, numEigenVectors);
                }

                int count = 0;
                // Eigenvectors are read with one running index across all vectors, so vector i
                // occupies entries i*Dimension to i*Dimension+Dimension-1; with Dimension 4,
                // branch {1} gets entries 4 to 7.
                for (int i = 0; i < eigenr.NumberOfVectorsCalculated; i++)
                {
                    EigenValues.Add(eigenr.EigenValues[i]);
                    var path = eigenV.EnsurePath(i);
                    for (int j = 0; j < eigenr.Dimension; j++)
                    {
                        // Each real component is wrapped as a complex number built from the real
                        // value alone.
                        path.Add(new GH_ComplexNumber(  new Grasshopper.Kernel.Types.Complex(eigenr.EigenVectors[count])                              ));
                        count++;
                    }
                }

            }
            else
            {
                if(numEigenVectors == 0)
                {
                    eigenc.CalculateCompleteEigenSystem(realMatrix, imagMatrix, res);
                }
                else
                {
                    eigenc.CalculateEigenSystem(realMatrix, imagMatrix, res, numEigenVectors);
                }


                int count = 0;
                for (int i = 0; i < eigenc.NumberOfVectorsCalculated; i++)
                {
                    EigenValues.Add(eigenc.EigenValues[i]);
                    var path = eigenV.EnsurePath(i);
                    for (int j = 0; j < eigenc.Dimension; j++)
                    {
                        // The Hermitian solver stores each component as a row, with the real part
                        // in column 0 and the imaginary part in column 1.
                        path.Add(new GH_ComplexNumber(new Grasshopper.Kernel.Types.Complex(eigenc.EigenVectors[count, 0], eigenc.EigenVectors[count, 1])));
                        count++;

                    }
                }
            }

            DA.SetDataList(0, EigenValues);
            DA.SetDataTree(1, eigenV);

 

        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{76785032-556d-49be-9d5f-fdce0739fd6e}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Millipede.Properties.Resources.eigen;
            }
        }
    }


  
}
