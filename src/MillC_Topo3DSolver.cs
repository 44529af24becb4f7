/*
 * Grasshopper component that drives a density-based optimisation on a 3D finite-element model
 * through six canvas buttons. Each button sets one private flag and expires the solution. The next
 * SolveInstance copies the inputs into the model and clamps the load-case index. It then runs the
 * action for the first set flag in a fixed order and clears only that flag. With no flag set,
 * every solve reapplies region properties and initial densities, then either solves once or runs
 * the requested optimisation iterations, and the model and its maximum deflection are output after
 * whichever action ran.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using SawapanStatRhino;
using SawapanStatica;
using Millipede.Properties;
using MillipedeShared;
using System.Drawing;
using System.Drawing.Drawing2D;
using Grasshopper.GUI.Canvas;

namespace Millipede
{
    public class MillC_Topo3DSolver : GH_Component
    {
        public MillC_Topo3DSolver()
            : base("Topostruct 3D solver", "Topostruct 3D solver",
                "Topostruct 3D solver",
                "Millipede", "Topostruct3D")
        {
        }
        
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }

        /// <summary>
        /// One flag per button; flags persist between solves, and if several are set, only the
        /// first in the order reset, smooth, analyse, step, subdivide, delete runs, while the
        /// others stay set for later solves.
        /// </summary>
        private bool deleteflag = false;
        private bool subdivideflag = false;
        private bool stepflag = false;
        private bool resetflag = false;
        private bool analyseflag = false;
        private bool smoothflag = false;

        public override void CreateAttributes()
        {
            MillC_FactoryAttr fatr = new MillC_FactoryAttr(this);
            fatr.ShowIcon = false;
            MillC_Button stepButton = new MillC_Button("Step", fatr, 0, 0, fatr.Bounds.Width, 12);
            stepButton.c = Color.FromArgb(0,0,0);
            stepButton.MouseDownEvent += stepButton_MouseDownEvent;
            MillC_Button analyseButton = new MillC_Button("Analyze", fatr, 0, 13, fatr.Bounds.Width, 12);
            analyseButton.c = Color.FromArgb(0,0,0);
            analyseButton.MouseDownEvent += analyseButton_MouseDownEvent;
            MillC_Button resetButton = new MillC_Button("Reset", fatr, 0, 26, fatr.Bounds.Width, 12);
            resetButton.c = Color.FromArgb(0, 0, 0);
            resetButton.MouseDownEvent += resetButton_MouseDownEvent;
            MillC_Button smoothButton = new MillC_Button("Smooth", fatr, 0, 39, fatr.Bounds.Width, 12);
            smoothButton.c = Color.FromArgb(0, 0, 0);
            smoothButton.MouseDownEvent += smoothButton_MouseDownEvent;
            MillC_Button deleteButton = new MillC_Button("Delete", fatr, 0, 52, fatr.Bounds.Width, 12);
            deleteButton.c = Color.FromArgb(0, 0, 0);
            deleteButton.MouseDownEvent += deleteButton_MouseDownEvent;
            MillC_Button subdivideButton = new MillC_Button("Subdivide", fatr, 0, 65, fatr.Bounds.Width, 12);
            subdivideButton.c = Color.FromArgb(0, 0, 0);
            subdivideButton.MouseDownEvent += subdivideButton_MouseDownEvent;
            Attributes = fatr;
        }

        /// <summary>
        /// ExpireSolution(true) requests a new solve, so the flag set here is acted on in the next
        /// SolveInstance.
        /// </summary>
        void deleteButton_MouseDownEvent(object sender)//delete
        {
            deleteflag = true;
            ExpireSolution(true);
        }

        void subdivideButton_MouseDownEvent(object sender)//subdivide
        {
            subdivideflag = true;
            ExpireSolution(true);
        }

        void stepButton_MouseDownEvent(object sender)
        {
            stepflag = true;
            ExpireSolution(true);
        }

        void resetButton_MouseDownEvent(object sender)//reset
        {
            resetflag = true;
            ExpireSolution(true);
        }

        void analyseButton_MouseDownEvent(object sender)//analyse
        {
            analyseflag = true;
            ExpireSolution(true);
        }

        void smoothButton_MouseDownEvent(object sender)//smoothing
        {
            smoothflag = true;
            ExpireSolution(true);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
            pManager.AddNumberParameter("Self Weight Coefficient", "SWC", "self wight coefficient", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Optimisation iterations", "O", "Optimisation iterations", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Smoothing", "S", "Smoothing factor", GH_ParamAccess.item, 0.1);
            pManager.AddNumberParameter("Penalization", "P", "Penalization factor", GH_ParamAccess.item, 3.0);
            pManager.AddNumberParameter("Target Density", "T", "Target Density", GH_ParamAccess.item, 0.4);
            pManager.AddNumberParameter("Initial Densities", "D", "Initial Densities", GH_ParamAccess.list);
            pManager.AddNumberParameter("Minimum Density", "MD", "Minimum Density", GH_ParamAccess.item, 0.001);
            pManager.AddNumberParameter("Delete Threshold", "DTH", "Delete Threshold", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("Periodic X", "PerX", "Periodic along X", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Periodic Y", "PerY", "Periodic along Y", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Periodic Z", "PerZ", "Periodic along Z", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Load Case", "Load Case", "Load Case", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("All Cases", "All Cases", "Optimize against all Load Cases", GH_ParamAccess.item, true);
            // Only Initial Densities is optional; when it is missing, the reset and default paths
            // skip the density assignment.
            pManager[6].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
            pManager.AddNumberParameter("MaxDeflection", "maxu", "Maximum Deflection", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ObjectWrapper sw = new  GH_ObjectWrapper();
            if(!DA.GetData(0,ref sw)) return;
            if(!(sw.Value is RStatSystem3D)) return;
            RStatSystem3D Ss = sw.Value as RStatSystem3D;
            Ss.LaunhProgressWindow();
            double dlc = 0.0;
            // Each read keeps the local default when GetData fails. Most values go into model
            // properties before any branch runs; the iteration count, delete threshold and All
            // Cases switch stay local and are passed only to the calls that use them.
            DA.GetData(1, ref dlc);
            Ss.DeadLoadFactor = dlc;
            int Optit = 0;
            DA.GetData(2, ref Optit);
            double alpha= 0.1;
            DA.GetData(3, ref alpha);
            Ss.OptDensitySmoothingStrength = alpha;
            double penal = 3.0;
            DA.GetData(4, ref penal);
            Ss.OptPenalizationFactor = penal;
            double TargetDensity = 0.4;
            DA.GetData(5, ref TargetDensity);
            Ss.OptTargetDensityPercent = TargetDensity;
            double mindens = 0.001;
            DA.GetData(7, ref mindens);
            Ss.OptMinimumAllowedDensity = mindens;
            double minthres = 0.5;
            DA.GetData(8, ref minthres);
            bool PerX = false;
            DA.GetData(9, ref PerX);
            Ss.PeriodicX = PerX;
            bool PerY = false;
            DA.GetData(10, ref PerY);
            Ss.PeriodicY = PerY;
            bool PerZ = false;
            DA.GetData(11, ref PerZ);
            Ss.PeriodicZ = PerZ;
            int CurrentLoadCase = 0;
            DA.GetData(12, ref CurrentLoadCase);
            bool AllCases = true;
            DA.GetData(13, ref AllCases);
            // The index is clamped: with no load cases or a negative index it becomes 0, and past
            // the end it becomes the last case, e.g. 5 with 3 cases gives 2.
            Ss.CurrentLoadCase = CurrentLoadCase;
            //check if it is in bounds
            if (Ss.LoadCases.Count == 0)
            {
                Ss.CurrentLoadCase = 0;
            }
            else if (Ss.CurrentLoadCase < 0)
            {
                Ss.CurrentLoadCase = 0;
            }
            else if (Ss.CurrentLoadCase >= Ss.LoadCases.Count)
            {
                Ss.CurrentLoadCase = Ss.LoadCases.Count - 1;
            }      
            if (resetflag) //reset
            {
                // Region properties are refreshed first, so the initial densities below are
                // written after that update.
                Ss.UpdatePropertiesFromRegions();
                List<double> InitDens = new List<double>();
                // Initial densities are applied only when the list length equals the cube count;
                // otherwise cube densities are left unchanged. Entry i belongs to cube i; a cube
                // with fixed density keeps its density and its entry goes unused.
                if (DA.GetDataList(6, InitDens) && InitDens.Count == Ss.Cubes.Count)
                {
                    int _i = 0;
                    foreach (StatCube c in Ss.Cubes.Values)
                    {
                        if (!c.IsDensityFixed )
                        {
                            c.Density = InitDens[_i];
                        }
                        _i++;
                    }
                }
                // Node densities are recomputed here and after smoothing and subdividing, but not
                // after analyse, step or delete.
                Ss.SolveSystem(-1);
                Ss.CalculateDensitiesAtNodes();
                resetflag = false;
            }
            else if (smoothflag)//smooth
            {
                // Smoothing runs no solve; it only averages densities and then refreshes node
                // densities.
                Ss.AverageDensities();
                Ss.CalculateDensitiesAtNodes();
                smoothflag = false;
            }
            else if (analyseflag)//analyze
            {
                Ss.SolveSystem(-1);
                analyseflag = false;
            }
            else if (stepflag) //step
            {
                // Step passes the iteration count and All Cases switch straight through without
                // refreshing regions or initial densities, so it continues from the model's
                // current densities.
                Ss.Optimization(Optit, AllCases);
                stepflag = false;
            }
            else if (subdivideflag) //subdivide           
            {
                Ss.Subdivide();
                Ss.CalculateDensitiesAtNodes();
                subdivideflag = false;
            }
            else if (deleteflag) //delete
            {
                // Delete is the only action that reads the Delete Threshold input, which defaults
                // to 0.5.
                Ss.DeleteElementsBelowThreshold(minthres);
                deleteflag = false;
            }
            else //no triggering
            {
                // With no button pending, every solve starts over from region properties and, when
                // given one entry per cube, the initial densities, so results of earlier steps are
                // replaced whenever an input changes.
                Ss.UpdatePropertiesFromRegions();
                //INITIAL DENSITIES must be kept like that for minimization
                List<double> InitDens = new List<double>();
                if (DA.GetDataList(6, InitDens) && InitDens.Count == Ss.Cubes.Count)
                {
                    int _i = 0;
                    foreach (StatCube c in Ss.Cubes.Values)
                    {
                        if (!c.IsDensityFixed)
                        {
                            c.Density = InitDens[_i];
                        }
                        _i++;
                    }
                }
                // The iteration count chooses the work: 0 solves once, a positive count optimises
                // that many iterations, and a negative count does neither, leaving only the
                // node-density update.
                if (Optit == 0)
                {
                    Ss.SolveSystem(-1);
                }
                else if (Optit > 0)
                {
                    Ss.Optimization(Optit, AllCases);
                }
                Ss.CalculateDensitiesAtNodes();
            }
            // Max deflection is read after whichever action ran, so it matches the model's state
            // from this solve.
            DA.SetData(0, Ss);
            DA.SetData(1, Ss.MaxDeflection);
        }

        public override Guid ComponentGuid
        {
            // Saved Grasshopper definitions refer to the component by this GUID, so changing it
            // breaks files that already use it.
            get { return new Guid("{4811877a-1b77-443a-8be3-9b2f7eafeb03}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Resources.solver; }
        }
    }
}
