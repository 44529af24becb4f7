/*
 * Turns six boolean inputs, one per translational and rotational degree of freedom, into a single
 * BOUNDARYCONDITIONS flag value and outputs it as an integer. Each solve rebuilds the public
 * SupportType field from zero. MillC_SupportAttributes reads that field when it draws, so the
 * icons show the result of the last solve.
 */
using System;
using Grasshopper;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using SawapanStatica;

namespace Millipede 
{
  public class MillC_StockSupportType : GH_Component 
  {

    public MillC_StockSupportType()
      :base("Support type", "Mat", "Material definition for FEA", "Millipede", "Stock"){}


    public override void CreateAttributes()
    {
      // Swaps in custom attributes that draw icons from SupportType; they cast their owner to this
      // type to read it.
      m_attributes = new MillC_SupportAttributes(this);
    }


    public BOUNDARYCONDITIONS SupportType;

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      // Every input defaults to true, so an unconnected component outputs all six flags set, which
      // is a fully fixed support.
      pManager.AddBooleanParameter("X", "X", "X Translation", GH_ParamAccess.item, true);
      pManager.AddBooleanParameter("Y", "Y", "Y Translation", GH_ParamAccess.item, true);
      pManager.AddBooleanParameter("Z", "Z", "Z Translation", GH_ParamAccess.item, true);
      pManager.AddBooleanParameter("RX", "RX", "X Rotation", GH_ParamAccess.item, true);
      pManager.AddBooleanParameter("RY", "RY", "Y Rotation", GH_ParamAccess.item, true);
      pManager.AddBooleanParameter("RZ", "RZ", "Z Rotation", GH_ParamAccess.item, true);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddIntegerParameter("Support Type", "SUPP", "Support Type", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Reset before OR-ing, so flags from an earlier solve do not carry over into this one.
      SupportType = (BOUNDARYCONDITIONS)0;
      bool BC = true;
      // A flag is added only when the read succeeds and the value is true. BC is reused across
      // reads, but a failed read skips the check. For example, X and Z true with the rest false
      // gives NODE_X | NODE_Z.
      if (DA.GetData(0, ref BC)) if (BC) SupportType |= BOUNDARYCONDITIONS.NODE_X;
      if (DA.GetData(1, ref BC)) if (BC) SupportType |= BOUNDARYCONDITIONS.NODE_Y;
      if (DA.GetData(2, ref BC)) if (BC) SupportType |= BOUNDARYCONDITIONS.NODE_Z;
      if (DA.GetData(3, ref BC)) if (BC) SupportType |= BOUNDARYCONDITIONS.NODE_RX;
      if (DA.GetData(4, ref BC)) if (BC) SupportType |= BOUNDARYCONDITIONS.NODE_RY;
      if (DA.GetData(5, ref BC)) if (BC) SupportType |= BOUNDARYCONDITIONS.NODE_RZ;

      // The output is the integer form of the flags, so a consumer must cast it back to
      // BOUNDARYCONDITIONS to test individual degrees of freedom.
      DA.SetData(0,(int)SupportType);

    }



    public override Guid ComponentGuid
    {
      get { return new Guid("{58cbd549-001a-4280-b586-122231fa3706}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get { return Properties.Resources.stickicon; }
    }


  }
}
