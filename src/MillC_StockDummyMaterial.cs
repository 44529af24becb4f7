/*
 * Registers a hidden component with a list-of-curves input and a single number output. Its solve
 * reads data but sets no output. The GUID identifies the component when definitions are saved and
 * reopened.
 */
using System;
using System.Collections.Generic;

using SawapanStatica;
using SawapanStatRhino;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using MillipedeShared;

namespace Millipede
{
  public class MillC_StockDummyMaterial : GH_Component
  {

      public MillC_StockDummyMaterial()
          : base("MillC_MillC_StockDummyMaterial", "Mat", "Material definition for FEA", "Millipede", "Stock")
      {
      }

      public override GH_Exposure Exposure
      {
          get
          {
              // Hidden exposure keeps the component off the toolbar panels while still letting
              // existing definitions load it.
              return GH_Exposure.hidden;
          }
      }


      public override void CreateAttributes()
      {
          MillC_UICapsule mattr = new MillC_UICapsule(this);
          mattr.FillBack = false;
          Attributes = mattr;
      }

      protected override void RegisterInputParams(GH_InputParamManager pManager)
      {
          // List access delivers all connected curves in one SolveInstance call rather than one
          // call per curve.
          pManager.AddCurveParameter("FrameElements", "Fea", "Input Frame Elements [m]", GH_ParamAccess.list );
          
      }

      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
          pManager.AddNumberParameter("MaxDeflection", "maxu", "Maximum Deflection", GH_ParamAccess.item );
      }


      protected override void SolveInstance(IGH_DataAccess DA)
      {
          List<GH_Curve> FECurves = new List<GH_Curve>();
          double value = 0;

          if (DA.GetDataList<GH_Curve>(0, FECurves))
          {
              DA.GetData<double>(8, ref value);
          }
      }

    public override Guid ComponentGuid
    {
      get { return new Guid("{0b406278-af55-430f-8672-b9f0d9abe708}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Millipede.Properties.Resources.feamat;
      }
    }
  }
}
