/*
 * Defines a hidden Grasshopper component with one curve-list input and one number output. Its
 * solve step reads the frame curves and a cross-sectional area value, and returns early when
 * either read fails.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System.Drawing;
using SawapanStatica;
using Grasshopper;
using MillipedeShared;
using Rhino.Geometry;

namespace Millipede 
{
    public class MillC_ForceField : GH_Component 
    {

        public MillC_ForceField()
    : base("MillC_ForceField", "Mat", "Material definition for FEA", "Millipede", "Stock")
  {
      
  }

    
  /// <summary>
  /// GH_Exposure.hidden keeps the component out of the toolbar panels.
  /// </summary>
  public override GH_Exposure Exposure
  {
    get { return GH_Exposure.hidden; }
  }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
  {
    // Curves are read as a list at index 0. The metre unit appears only in the description, and
    // nothing here converts values.
    pManager.AddCurveParameter("FrameElements", "Fea", "Input Frame Elements [m]", GH_ParamAccess.list);
  }

  protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
  {
      pManager.AddNumberParameter("MaxDeflection", "maxu", "Maximum Deflection", GH_ParamAccess.item);
  }

  protected override void SolveInstance(IGH_DataAccess DA)
  {
      List<GH_Curve> LineCurves = new List<GH_Curve>();
      GH_Number CrossSectionalArea = new GH_Number();
      // Both reads return early on failure, so nothing after them runs unless the curve list and
      // the area value are both present.
      if (!DA.GetDataList(0, LineCurves)) return;
      if (!DA.GetData(8, ref CrossSectionalArea)) return;



  }

  #region internals

    public override Guid ComponentGuid
    {
      get { return new Guid("{C11926BE-21B3-4BFA-B482-22C7F44EDD73}");}
    }

    protected override System.Drawing.Bitmap Icon
    {
      get { return Properties.Resources.feamat; }
    }

    #endregion


  }
}
