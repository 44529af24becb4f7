/*
 * Grasshopper component that drives a 2D density optimization on an RStatSystem2D model and passes
 * that same model object on. Each solve copies its inputs onto the model, clamps the load case,
 * then runs exactly one branch. If a button flag is pending, that action runs; otherwise the
 * default path reapplies region properties and optional densities, then solves or optimizes. Six
 * buttons on the component set private flags and expire the solution, so these flags are the only
 * state the component carries between solves. Each branch clears its own flag after running.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;
using SawapanStatica;
using SawapanStatRhino;
using MillipedeShared;

namespace Millipede
{
    /// <summary>
    /// Reads the model and its settings, performs one action, and outputs the modified model along
    /// with its maximum deflection.
    /// </summary>
    public class MillC_Topo2DSolver : GH_Component
    {
        /// <summary>
        /// One pending-action flag per button: a mouse-down handler sets it and the matching branch
        /// of SolveInstance clears it, so it survives between solves on the component instance.
        /// </summary>
        private bool analyseflag = false;
        private bool stepflag = false;
        private bool subdivideflag = false;
        private bool resetflag = false;
        private bool deleteflag = false;

        private bool smoothflag = false;
        public MillC_Topo2DSolver()
            : base("Topostruct 2D solver", "Topostruct 2D solver", "Topostruct 2D solver", "Millipede", "Topostruct2D") { }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary;
            }
        }

        #region Attributes
        /// <summary>
        /// Replaces the default capsule with factory attributes that hide the icon and stack six
        /// full-width buttons.
        /// </summary>
        public override void CreateAttributes()
        {
            MillC_FactoryAttr fatr = new MillC_FactoryAttr(this);
            fatr.ShowIcon = false;

            // Each button is 12 units tall and placed 13 below the previous one, giving offsets 0,
            // 13, 26, 39, 52 and 65 for Step, Analyze, Reset, Smooth, Delete and Subdivide.
            MillC_Button stepButton = new MillC_Button("Step", fatr, 0, 0, fatr.Bounds.Width, 12);
            stepButton.c = System.Drawing.Color.FromArgb(0, 0, 0);
            stepButton.MouseDownEvent += new MillC_Handler(stepButton_MouseDownEvent);

            MillC_Button analyseButton = new MillC_Button("Analyze", fatr, 0, 13, fatr.Bounds.Width, 12);
            analyseButton.c = System.Drawing.Color.FromArgb(0, 0, 0);
            analyseButton.MouseDownEvent += new MillC_Handler(analyseButton_MouseDownEvent);

            MillC_Button resetButton = new MillC_Button("Reset", fatr, 0, 26, fatr.Bounds.Width, 12);
            resetButton.c = System.Drawing.Color.FromArgb(0, 0, 0);
            resetButton.MouseDownEvent += new MillC_Handler(resetButton_MouseDownEvent);

            MillC_Button smoothButton = new MillC_Button("Smooth", fatr, 0, 39, fatr.Bounds.Width, 12);
            smoothButton.c = System.Drawing.Color.FromArgb(0, 0, 0);
            smoothButton.MouseDownEvent += new MillC_Handler(smoothButton_MouseDownEvent);

            MillC_Button deleteButton = new MillC_Button("Delete", fatr, 0, 52, fatr.Bounds.Width, 12);
            deleteButton.c = System.Drawing.Color.FromArgb(0, 0, 0);
            deleteButton.MouseDownEvent += new MillC_Handler(deleteButton_MouseDownEvent);

            MillC_Button subdivideButton = new MillC_Button("Subdivide", fatr, 0, 65, fatr.Bounds.Width, 12);
            subdivideButton.c = System.Drawing.Color.FromArgb(0, 0, 0);
            subdivideButton.MouseDownEvent += new MillC_Handler(subdivideButton_MouseDownEvent);

            Attributes = fatr;
        }

        /// <summary>
        /// Each handler sets only its own flag and calls ExpireSolution(true) to schedule a new
        /// solve; the action itself runs inside SolveInstance.
        /// </summary>
        private void deleteButton_MouseDownEvent(object sender)
        {
            deleteflag = true;
            this.ExpireSolution(true);
        }
        private void subdivideButton_MouseDownEvent(object sender)
        {
            subdivideflag = true;
            this.ExpireSolution(true);
        }
        private void stepButton_MouseDownEvent(object sender)
        {
            stepflag = true;
            this.ExpireSolution(true);
        }
        private void resetButton_MouseDownEvent(object sender)
        {
            resetflag = true;
            this.ExpireSolution(true);
        }
        private void analyseButton_MouseDownEvent(object sender)
        {
            analyseflag = true;
            this.ExpireSolution(true);
        }

        private void smoothButton_MouseDownEvent(object sender)
        {
            smoothflag = true;
            this.ExpireSolution(true);
        }

        #endregion

        #region Input and output
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
            pManager.AddNumberParameter("Self Weight Coefficient", "SWC", "self wight coefficient", GH_ParamAccess.item, 0.0f);
            pManager.AddIntegerParameter("Optimization iterations", "O", "Optimization iterations", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Smoothing", "S", "Smoothing factor", GH_ParamAccess.item,0.1);
            pManager.AddNumberParameter("Penalization", "P", "Penalization factor", GH_ParamAccess.item,3.0);
            pManager.AddNumberParameter("Target Density", "T", "Target Density", GH_ParamAccess.item,0.4);
            pManager.AddNumberParameter("Initial Densities", "D", "Initial Densities", GH_ParamAccess.list);
            pManager.AddNumberParameter("Minimum Density", "MD", "Minimum Density", GH_ParamAccess.item, 0.001);
            pManager.AddNumberParameter("Delete Threshold", "DTH", "Delete Threshold", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("Periodic X", "PerX", "Periodic along X", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Periodic Y", "PerY", "Periodic along Y", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Load Case", "Load Case", "Load Case", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("All Cases", "All Cases", "Optimize against all Load Cases", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Compliant Mechanism", "Compliant Mechanism", "Compliant Mechanism", GH_ParamAccess.item, false);
            // The initial densities list is the only optional input; every other input has a
            // default value.
            pManager[6].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
            pManager.AddNumberParameter("MaxDeflection", "maxu", "Maximum Deflection", GH_ParamAccess.item);
        }
        #endregion

        #region Solution
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region input handling
            Grasshopper.Kernel.Types.GH_ObjectWrapper goo = new Grasshopper.Kernel.Types.GH_ObjectWrapper();
            if (!DA.GetData(0, ref goo)) return;
            // Returning here leaves any pending flag set, so a pressed button's action waits for a
            // solve that receives a valid model.
            if (!(goo.Value is RStatSystem2D)) return;
            RStatSystem2D fe = goo.Value as RStatSystem2D;
            // Runs on every solve that gets this far, before any setting is read.
            fe.LaunhProgressWindow();


            double lfc = 0.0f;
            // Each setting is written onto fe itself, and that same object is what gets output at
            // the end.
            DA.GetData(1, ref lfc); fe.DeadLoadFactor = lfc;

            int it = 0;
            DA.GetData(2, ref it);

            double st = 0.1;
            DA.GetData(3, ref st); fe.OptDensitySmoothingStrength = st;

            double pn = 3.0f;
            DA.GetData(4, ref pn); fe.OptPenalizationFactor = pn;

            double td = 0.4;
            DA.GetData(5, ref td); fe.OptTargetDensityPercent = td;

            double mnd = 0.001;
            DA.GetData(7, ref mnd); fe.OptMinimumAllowedDensity = mnd;

            double dth = 0.5;
            // The delete threshold is read on every solve but used only by the delete branch.
            DA.GetData(8, ref dth);

            bool per_x = false;
            DA.GetData(9, ref per_x); fe.PeriodicX = per_x;
            bool per_y = false;
            DA.GetData(10, ref per_y); fe.PeriodicY = per_y;

            int lc = 0;
            DA.GetData(11, ref lc);

            bool all = true;
            DA.GetData(12, ref all);
            // Together with the all-cases flag, this value goes only to Optimization, which runs
            // in the step branch and in the default path when iterations are positive.
            bool cm = true;
            DA.GetData(13, ref cm);

            // Clamps the requested load case into the model's range: with 3 load cases, 5 becomes
            // 2 and -1 becomes 0, and with no load cases the result is 0.
            fe.CurrentLoadCase = lc;
            if (fe.LoadCases.Count == 0) fe.CurrentLoadCase = 0;
            else if (fe.CurrentLoadCase < 0) fe.CurrentLoadCase = 0;
            else if (fe.CurrentLoadCase >= fe.LoadCases.Count) fe.CurrentLoadCase = fe.LoadCases.Count - 1;
            #endregion

            #region main flow and processing

            #region Reset
            // The flags are checked in a fixed order: reset, smooth, analyze, step, subdivide,
            // delete. If several are set, only the first one runs in this solve, and the rest stay
            // set for a later solve.
            if (resetflag)
            {
                fe.UpdatePropertiesFromRegions();
                List<double> densities = new List<double>();
                // Densities are applied only when the list has exactly one entry per quad; any
                // other count is ignored. Entries are taken in Quads.Values order. A quad with a
                // fixed density keeps its density and its entry goes unused.
                if (DA.GetDataList(6, densities))
                    if (densities.Count == fe.Quads.Count)
                    {
                        int i = 0;
                        foreach (StatPlate2DSquare quad in fe.Quads.Values)
                        {
                            if (quad.IsDensityFixed == false) quad.Density = densities[i];
                            i++;
                        }
                    }
                // Unlike the default path, reset always solves once and ignores the iteration
                // count; node densities are recomputed afterwards.
                fe.SolveSystem(false, -1.0f);
                fe.CalculateDensitiesAtNodes();
                resetflag = false;
            }
            #endregion
            #region smooth
            else if (smoothflag)
            {
                // Node densities are recomputed after averaging, as they are after reset and
                // subdivide.
                fe.AverageDensities();
                fe.CalculateDensitiesAtNodes();
                smoothflag = false;
            }
            #endregion
            #region Analysis
            else if (analyseflag)
            {
                // This branch only solves the system and does not recompute node densities.
                fe.SolveSystem(false, -1.0f);
                analyseflag = false;
            }
            #endregion
            #region step
            else if (stepflag)
            {
                // Runs the given number of optimization iterations but does not first reapply
                // region properties or the densities list, unlike the default path.
                fe.Optimization(it, all, cm);
                stepflag = false;
            }
            #endregion
            #region Subdivide
            else if (subdivideflag)
            {
                // Node densities are recomputed immediately after subdividing.
                fe.Subdivide();
                fe.CalculateDensitiesAtNodes();
                subdivideflag = false;
            }
            #endregion
            #region delete
            else if (deleteflag)
            {
                // Uses the threshold read from input 8, which defaults to 0.5.
                fe.DeleteElementsBelowThreshold(dth);
                deleteflag = false;
            }
            #endregion
            #region operation
            else
            {
                // The default path, taken on any solve with no flag set, such as one triggered by
                // an input change.
                fe.UpdatePropertiesFromRegions();
                List<double> densities = new List<double>();
                // Follows the same one-entry-per-quad rule as the reset branch.
                if (DA.GetDataList(6, densities))
                    if (densities.Count == fe.Quads.Count)
                    {
                        int i = 0;
                        foreach (StatPlate2DSquare quad in fe.Quads.Values)
                        {
                            if (quad.IsDensityFixed == false) quad.Density = densities[i];
                            i++;
                        }
                    }

                // A count of zero means a plain solve, a positive count means that many
                // optimization iterations, and a negative count does neither, leaving only the
                // node-density update below.
                if (it == 0)
                {
                    fe.SolveSystem(false, -1.0f);
                }
                else if (it > 0)
                {
                    fe.Optimization(it, all, cm);
                }
                fe.CalculateDensitiesAtNodes();
            }
            #endregion

            #endregion

            #region output handling
            // Outputs the same model instance that came in, which now carries this solve's
            // settings and results.
            DA.SetData(0, fe);
            // MaxDeflection is read after whichever branch ran.
            DA.SetData(1, fe.MaxDeflection); 
            #endregion

        }
        #endregion

        #region ComponentGuid
        public override Guid ComponentGuid
        {
            get { return new Guid("{227954d3-36f4-4dec-b8d1-c4c9c947bcad}"); }
        }
        #endregion

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.solver;
            }
        }

    }
}
