/*
 * Registers a hidden utility component with one list input of curves and one list output of
 * numbers. SolveInstance reads the curve list and, when that read succeeds, reads a number into
 * maxU; it writes nothing to the output.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel.Types;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using System.Drawing;

using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Collections;

using Sawapansolversnet;
using SawapanStatica;
using MillipedeShared;
using SawapanStatRhino;
using Rhino;
using Rhino.Commands;

namespace Millipede
{
    public class MillC_UtilFFT3D : GH_Component
    {
        public MillC_UtilFFT3D()
            : base("MillC_FFT3D", "Mat",
                "Material definition for FEA",//description
                "Millipede", "Utilities")
        { 
        
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden exposure keeps the component off the toolbar while it stays loadable
                // through its GUID.
                return GH_Exposure.hidden;
            }
        }

        public override void CreateAttributes()
        {
            m_attributes = new MillC_UICapsule(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("FrameElements", "Fea", "Input Frame Elements [m]", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("MaxDeflection", "maxu", "Maximum Deflection", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_Curve> curves = new List<GH_Curve>();
            double maxU = 0;
            // The second read runs only when the curve list read succeeds.
            if (DA.GetDataList<GH_Curve>(0,curves))
            {
                DA.GetData<double>(8, ref maxU);
            }
        }

        public override Guid ComponentGuid
        {
            // The GUID identifies the component in saved definitions, so it must stay fixed.
            get { return new Guid("{66fc0b6f-41c6-4cf5-8b66-26a778c56cae}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Millipede.Properties.Resources.fft3d;
            }
        }

    }
}
