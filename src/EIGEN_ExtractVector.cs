/*
 * Grasshopper component that takes an eigen-analysis result wrapped as a generic object and
 * outputs, for one selected mode, that mode's normalized eigenvector components as a number list
 * and its eigenvalue. The solve continues only when the wrapped value is an REigenMesh; any other
 * input ends it with nothing set.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using MillipedeShared;

using SawapanStatRhino;
using SawapanStatica;


namespace Millipede
{
  public class EIGEN_ExtractVector : GH_Component
  {

      public EIGEN_ExtractVector()
          : base("Extract EigenVector", "Extract EigenVector", "Extract EigenVector", "Millipede", "Eigen")
      {
      }

      public override GH_Exposure Exposure
      {
          get
          {
              return GH_Exposure.secondary;
          }
      }

      public override void CreateAttributes()
      {
          MillC_UICapsule mattr = new MillC_UICapsule(this);
          Attributes = mattr;
      }

   
      protected override void RegisterInputParams(GH_InputParamManager pManager)
      {
          pManager.AddGenericParameter("EigenSystem", "Ei", "EigenSystem", GH_ParamAccess.item );
          pManager.AddIntegerParameter("Selector", "S", "Select one of the eigenmodes", GH_ParamAccess.item , 1  );
      }

      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
          pManager.AddNumberParameter("V", "V", "eigenVector", GH_ParamAccess.list );
          pManager.AddNumberParameter("λ", "λ", "eigenValue", GH_ParamAccess.item );
      }


      protected override void SolveInstance(IGH_DataAccess DA)
      {
          GH_ObjectWrapper goo = new GH_ObjectWrapper();
          if (!DA.GetData<GH_ObjectWrapper>(0, ref goo)) return;
          if (!(goo.Value is REigenMesh)) return;
          REigenMesh bigEigen = goo.Value as REigenMesh;
          // The return value of GetData is not checked, so if the selector cannot be read the
          // local value of 1 is used, which matches the input's registered default.
          int selec = 1;
          DA.GetData<int>(1, ref selec);

          // V is set only when a vector comes back, but λ is set unconditionally, so the
          // eigenvalue can appear while the vector list stays empty.
          BigVector eigVec = bigEigen.EigenVectorNormalized(selec);
          if (eigVec != null)  DA.SetDataList(0, eigVec.U);
          DA.SetData(1, bigEigen.EigenValue(selec));
      }


    public override Guid ComponentGuid
    {
        get { return new Guid("{172299CE-68AE-473D-9CB0-6E72E4E926BA}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
        get
        {
            return Millipede.Properties.Resources.eigen_03;
        }
    }
  }
}
