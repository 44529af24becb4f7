/*
 * Gathers load objects into one RStatLoadCase together with a self-weight factor and outputs it
 * for use by a structural model. Each wrapped input is added as its Value without any type check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

using Millipede.Properties;

using MillipedeShared;

using SawapanStatica;
using SawapanStatRhino;

using Rhino.Geometry;

namespace Millipede
{
    public class MillC_LoadCase : GH_Component 
    {
        public MillC_LoadCase()
            : base("LoadCase", "LoadCase", "LoadCase", "Millipede", "Stock")
        {
          
        }

        public override void CreateAttributes()
        {
            Attributes = new MillC_UICapsule(this);
        }
        
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Load Elements", "Load Elements", "Load Elements", GH_ParamAccess.list);
            pManager.AddNumberParameter("Self Weight Factor", "Self Weight Factor", "Self Weight Factor", GH_ParamAccess.item, 1);
            pManager.AddTextParameter("Name", "Name", "Name", GH_ParamAccess.item, "Load Case");
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("LoadCase", "LoadCase", "LoadCase", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_ObjectWrapper> loadelements = new List<GH_ObjectWrapper>();
            double selfweightfactor = 0;

            // If no load elements arrive, the component outputs nothing.
            if (!DA.GetDataList(0, loadelements))
                return;

            // The factor has a default of 1, so it is normally present; if reading it fails, no
            // load case is produced.
            if (!DA.GetData(1, ref selfweightfactor))
                return;

            RStatLoadCase lcase = new RStatLoadCase();
            lcase.SelfWeightFactor = selfweightfactor;
            
            // Adds raw values, so any type passes through here, and checking it is left to whoever
            // consumes the load case.
            foreach(var item in loadelements)
            {
                lcase.Loads.Add(item.Value);
            }
            
            DA.SetData(0, lcase);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{3bba2bae-be6d-4faa-841c-d8c6c13074c5}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.loadcase;
            }
        }
    }
}
