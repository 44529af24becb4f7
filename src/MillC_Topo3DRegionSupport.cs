/*
 * Builds an RStatSupportRegion3D from a brep boundary, a support type and an amend flag, for later
 * use when supports are assigned to nodes of a 3D model. Only a GH_Brep boundary is accepted; any
 * other input leaves the output empty. The support type is passed on as a BOUNDARYCONDITIONS cast
 * of the integer input.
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
  public class MillC_Topo3DRegionSupport : GH_Component
  {

      public MillC_Topo3DRegionSupport()
          : base("3D Support Region", "Support", "3D Support Region", "Millipede", "Topostruct3D")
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
          mattr.FillBack = false;
          Attributes = mattr;
      }

   
      protected override void RegisterInputParams(GH_InputParamManager pManager)
      {
          pManager.AddGenericParameter("Boundary", "Boundary", "Boundary [Polysurface]", GH_ParamAccess.item);
          // The default of 63 is used when nothing is connected and is cast to BOUNDARYCONDITIONS
          // unchanged.
          pManager.AddIntegerParameter("Support Type", "SUP", "Support Type to be applied to all nodes within boundary", GH_ParamAccess.item, 63);
          pManager.AddBooleanParameter("Amend Existing Supports", "AM", "if true region support type only amends but does not replace existing supports", GH_ParamAccess.item, true);

      }

      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
          pManager.AddGenericParameter("Support Region", "SReg", "Support Region", GH_ParamAccess.item);
      }


      protected override void SolveInstance(IGH_DataAccess DA)
      {

          object bnd = null;
          if (!DA.GetData(0, ref bnd)) return;
          // Reading into object exposes the wrapper type, and only GH_Brep passes, so curves or
          // boxes given as the boundary yield no region.
          if (!(bnd is GH_Brep)) return;
          Rhino.Geometry.Brep bndbrp = (bnd as GH_Brep).Value;

          int supType = 0;
          // The return value is ignored, and if the read fails the local 0 is used rather than the
          // registered default of 63.
          DA.GetData(1, ref supType);

          bool amend = true;
          DA.GetData(2, ref amend);

          // The flag goes to the region unchanged, and the integer is cast without checking that
          // it names a defined member.
          RStatSupportRegion3D sreg = new RStatSupportRegion3D(bndbrp, (BOUNDARYCONDITIONS)supType, amend);
          DA.SetData(0, sreg);
      }

    public override Guid ComponentGuid
    {
        get { return new Guid("{7e332f0d-6c4f-45cd-b3ca-dc81e3fdc014}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
        get
        {
            return Millipede.Properties.Resources.T3dSupport;
        }
    }
  }
}
