/*
 * Bundles a curve, a cross section, an optional linear load and a support type into one FECurve
 * object that other components consume as a frame element. The curve and a StatCrossSection are
 * required, and if either is missing or of the wrong type the solve exits with no output. The load
 * and the support type are copied onto the FECurve only when their inputs yield data.
 */
using System;

using SawapanStatica;
using SawapanStatRhino;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;

using MillipedeShared;


namespace Millipede
{
  public class MillC_FEFrameCurves : GH_Component
  {

      public MillC_FEFrameCurves()
          : base("Frame Curves", "FCurves", "Curves to be converted to frame elements", "Millipede", "FESystem")
      {
      }

      public override GH_Exposure Exposure
      {
          get
          {
              return GH_Exposure.primary;
          }
      }

      public override void CreateAttributes()
      {

          MillC_UICapsule mattr = new MillC_UICapsule(this);
          mattr.ComponentText = "FECurve";
          Attributes = mattr;
      }

   
      protected override void RegisterInputParams(GH_InputParamManager pManager)
      {
          pManager.AddCurveParameter("Curves", "C", "Curves", GH_ParamAccess.item);
          pManager.AddGenericParameter("CrossSection", "CS", "Cross Section", GH_ParamAccess.item );
          pManager.AddVectorParameter("Linear Load", "L", "Linear Load in N/m", GH_ParamAccess.item, Rhino.Geometry.Vector3d.Zero );
          pManager.AddIntegerParameter("Support Type", "SP", "Type of support if any to be applied to all nodes of the curve", GH_ParamAccess.item, 0);

          // Only the load input is flagged optional, and the support type falls back to its
          // registered default of 0 when left unconnected.
          pManager[2].Optional = true;
      }

      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
          pManager.AddGenericParameter("FECurve", "Fc", "Curve with material properties", GH_ParamAccess.item);
      }


      protected override void SolveInstance(IGH_DataAccess DA)
      {
          GH_Curve gHC = new GH_Curve();
          GH_ObjectWrapper gHCrossSec = new GH_ObjectWrapper();
          Rhino.Geometry.Vector3d loadVector = new Rhino.Geometry.Vector3d();
          int sptype = 0;

          if (!DA.GetData<GH_Curve>(0, ref gHC)) return;
          if (gHC.Value == null) return;
          if (!DA.GetData<GH_ObjectWrapper>(1, ref gHCrossSec)) return;
          // The as-cast yields null for any wrapped object that is not a StatCrossSection, and the
          // next line rejects that case.
          StatCrossSection crossSec = gHCrossSec.Value as StatCrossSection;
          if (crossSec == null) return;
          
          FECurve fec = new FECurve();
          fec.c = gHC.Value;
          fec.CrossSection = crossSec;
          // Because the load input registers Vector3d.Zero as its default, an unconnected input
          // normally still supplies a zero vector here.
          if (DA.GetData<Rhino.Geometry.Vector3d>(2, ref loadVector)) fec.AppliedLoad = loadVector;
          // The integer is cast straight to BOUNDARYCONDITIONS, so the default 0 becomes whichever
          // member has value 0.
          if (DA.GetData<int>(3, ref sptype)) fec.SupportType = (BOUNDARYCONDITIONS)sptype;
          
          DA.SetData(0, fec);
      }


    public override Guid ComponentGuid
    {
        get { return new Guid("{90a856da-bef5-4a76-b6bd-ec518f6059ad}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
        get
        {
            return Millipede.Properties.Resources.FEACurve;
        }
    }
  }
}
