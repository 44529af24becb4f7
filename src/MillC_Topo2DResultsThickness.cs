using System;

using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using SawapanStatRhino;
using SawapanStatica;
using MillipedeShared;

namespace Millipede
{
    /// <summary>
    /// Represents a hidden component that takes a 2D FE model and a thickness and outputs a mesh slot, currently left empty.
    /// This component inherits from the GH_Component class from Grasshopper, which is a visual programming language for 3D modeling.
    /// </summary>
    public class MillC_Topo2DResultsThickness : GH_Component
    {

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }

        public MillC_Topo2DResultsThickness()
            : base("Thickness", "Thickness",
                "Thickness",
                "Millipede", "Topostruct2D")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
            pManager.AddNumberParameter("Thickness", "T", "Thickness", GH_ParamAccess.item, 0.1);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ObjectWrapper goo = new GH_ObjectWrapper();
            if (!DA.GetData(0, ref goo))
                return;
            // Any input that isn't an RStatSystem2D ends the solve with no output and no warning.
            if (!(goo.Value is RStatSystem2D))
                return;

            var statsys = goo.Value as RStatSystem2D;

            double thickness = 0;
            // With nothing connected, the registered default of 0.1 applies. The local 0 remains
            // only if reading the input fails.
            DA.GetData(1, ref thickness);

            //data
            Mesh meshy = null;


            DA.SetData(0, meshy);
        }

        public override Guid ComponentGuid
        {
            // This GUID identifies the component in saved definitions, so it must stay fixed.
            get { return new Guid("{44463d40-dc2b-430c-a3dd-eae8a9e35056}"); }
        }

        protected override System.Drawing.Bitmap Internal_Icon_24x24
        {
            get { return Properties.Resources.feamat; }
        }

    }
}
