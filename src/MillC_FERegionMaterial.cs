/*
 * Builds an FERegionMaterial that pairs a boundary geometry with an optional frame cross section,
 * an optional shell material and an optional shell thickness, which are meant to be applied to
 * elements inside that boundary. The boundary is read as a raw object and dispatched on its
 * Grasshopper wrapper type, and only boxes, curves and breps are accepted; anything else ends the
 * solve with no output. Each optional property is assigned only when its input is present and
 * holds the expected type, so any property that is not supplied keeps the FERegionMaterial
 * default.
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
  public class MillC_FERegionMaterial : GH_Component
  {

      public MillC_FERegionMaterial()
          : base("Material Properties Region", "Material Properties", "Boundary within which material properties are applied", "Millipede", "FESystem")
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
          pManager.AddGenericParameter("Boundary", "Boundary", "Boundary [Closed planar curve or BBox or Polysurface", GH_ParamAccess.item);
          pManager.AddGenericParameter("Cross Section", "CS", "Cross Sections to be applied to all frame elements within boundary", GH_ParamAccess.item);
          pManager.AddGenericParameter("Shell Material", "M", "Material to be applied to all shell elements within boundary", GH_ParamAccess.item);
          pManager.AddNumberParameter("Shell Thickness", "T", "Thickness to be applied to all shell elements within boundary", GH_ParamAccess.item );

          // Inputs 1 to 3 are optional, so a region can carry any subset of the three properties;
          // only the boundary at index 0 is required.
          pManager[1].Optional = true;
          pManager[2].Optional = true;
          pManager[3].Optional = true;
      }

      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
          pManager.AddGenericParameter("Material Properties Region", "MPReg", "Material Properties Region", GH_ParamAccess.item);
      }

      protected override void SolveInstance(IGH_DataAccess DA)
      {
          object bnd = null;
          if (!DA.GetData(0, ref bnd)) return;
          // Reading into object keeps the wrapper type (GH_Box, GH_Curve or GH_Brep) visible, and
          // that is what the checks here and the branches below test against.
          if (!(bnd is GH_Box) && !(bnd is GH_Curve) && !(bnd is GH_Brep)) return;

          FERegionMaterial feRegMat = new FERegionMaterial();

          // add boundary geometry

          if (bnd is GH_Box)
          {
              // The three branches mirror the filter above, so exactly one of them runs and Geom
              // receives the unwrapped Rhino geometry.
              feRegMat.Geom = (bnd as GH_Box).Value;
          }
          else if (bnd is GH_Curve) {
              feRegMat.Geom = (bnd as GH_Curve).Value;
          }
          else if (bnd is GH_Brep) {
              feRegMat.Geom = (bnd as GH_Brep).Value;
          }

          GH_ObjectWrapper wrCSec = new GH_ObjectWrapper();
          // A wrapped value of any other type is ignored here rather than reported, so the region
          // simply carries no cross section.
          if (DA.GetData<GH_ObjectWrapper>(1, ref wrCSec) && wrCSec.Value is StatCrossSection)
          {
              feRegMat.CrossSection = wrCSec.Value as StatCrossSection;
              
          }
          GH_ObjectWrapper wrShMat = new GH_ObjectWrapper();
          if (DA.GetData<GH_ObjectWrapper>(2, ref wrShMat) && wrShMat.Value is StatMaterial)
          {
              feRegMat.ShellMaterial = wrShMat.Value as StatMaterial;
          }
          double shellThick = 0; ;
          if (DA.GetData(3, ref shellThick))
          {
              // Values within 1e-13 of zero count as unset, so the default thickness is kept;
              // negative values still pass, e.g. -0.2 is stored as -0.2.
              if (Math.Abs(shellThick) > 0.0000000000001)
              {
                  feRegMat.ShellThickness = shellThick;
              } 
          }

          DA.SetData(0, feRegMat);
      }

    public override Guid ComponentGuid
    {
      get { return new Guid("{53f2c5db-1fc2-4323-b762-f78ea207d285}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
        get
        {
            return Millipede.Properties.Resources.FeRegMat;
        }
    }
  }
}
