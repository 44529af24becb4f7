/*
 * Grasshopper component that solves or optimizes an RStatSystem and outputs it along with its
 * maximum displacement and total weight. Custom attributes draw Step and Reset buttons on the
 * canvas. Reset sets a flag and re-solves, which restores all beam and quad stiffness factors to
 * 1.0 and runs a plain solve. Any other solve runs the stiffness optimization when an iteration
 * count is positive, and a plain solve otherwise. The load case is clamped into range first, and
 * the input system is changed in place and passed out as the same object.
 */
using System;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using System.Windows.Forms;

using SawapanStatRhino;
using SawapanStatica;
using Grasshopper.Kernel.Types;

namespace Millipede
{
    public class MillC_FESolver : GH_Component
    {
        public MillC_FESolver()
            : base(
            "FE Solver",
            "FE Solver",
            "Solver For FE Analysis",
            "Millipede", "FESystem")
        {
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary;

            }
        }

        /// <summary>
        /// Kept in a field so the solve can write the displacement message onto the component; it
        /// stays null until CreateAttributes runs.
        /// </summary>
        private MillipedeShared.MillC_FactoryAttr MillAttributes;


        /// <summary>
        /// Starts true, so the first completed solve is a reset solve with unit stiffness factors;
        /// it is cleared after each reset solve.
        /// </summary>
        bool resetflag = true;

        public override void CreateAttributes()
        {
            MillAttributes = new MillipedeShared.MillC_FactoryAttr(this);

            // The two buttons are stacked at y=0 and y=13, each 12 units high and as wide as the
            // attribute bounds at creation time.
            MillipedeShared.MillC_Button stepButton = new MillipedeShared.MillC_Button("Step", MillAttributes, 0, 0, MillAttributes.Bounds.Width, 12);
            stepButton.c = Color.FromArgb(0, 0, 0);
            stepButton.MouseDownEvent += new MillipedeShared.MillC_Handler(stepButton_MouseDownEvent);

            MillipedeShared.MillC_Button resetButton = new MillipedeShared.MillC_Button("Reset", MillAttributes, 0, 13, MillAttributes.Bounds.Width, 12);
            resetButton.c = Color.FromArgb(0, 0, 0);
            resetButton.MouseDownEvent += new MillipedeShared.MillC_Handler(resetButton_MouseDownEvent);

            this.Attributes = MillAttributes;
        }
        private void resetButton_MouseDownEvent(object sender)
        {
            // The flag must be set before ExpireSolution, because expiring triggers the solve that
            // reads it.
            resetflag = true;
            this.ExpireSolution(true);
        }
        private void stepButton_MouseDownEvent(object sender)
        {
            // Step only expires the solution; what runs next depends on the flag and the iteration
            // inputs.
            this.ExpireSolution(true);
            
        }
        
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
            pManager.AddNumberParameter("Self Weight Coefficient", "SWC", "self wight coefficient", GH_ParamAccess.item, 1.0);
            pManager.AddIntegerParameter("Beam optimisation iterations", "BO", "Beam optimisation iterations", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Quad optimisation iterations", "QO", "Quad optimisation iterations", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Optimization Target", "T", "Target percentage for optimization", GH_ParamAccess.item, 0.3);
            pManager.AddNumberParameter("Optimization Penalization", "P", "Penalization factor for optimization", GH_ParamAccess.item, 2.0);

            pManager.AddIntegerParameter("Load Case", "Load Case", "Load Case", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("All Cases", "All Cases", "Optimize against all Load Cases", GH_ParamAccess.item, true);
           
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
            pManager.AddNumberParameter("Max Deflection", "DEF", "Max Deflection", GH_ParamAccess.item);
            pManager.AddNumberParameter("Weight", "Weight", "Weight", GH_ParamAccess.item);
            
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ObjectWrapper goo = new GH_ObjectWrapper();
            if (!DA.GetData(0, ref goo)) { return; }
            if (!(goo.Value is RStatSystem)) { return; }

            double SWC = 0;
            // The self-weight coefficient must be readable; otherwise no output is set.
            if (!DA.GetData(1, ref SWC)) { return; }


            RStatSystem sys = goo.Value as RStatSystem;

            

            // These locals match the input defaults and are used unchanged if reading fails.
            double target = 0.3;
            double penalty = 2.0;
            DA.GetData(4, ref target);
            DA.GetData(5, ref penalty);

            int loadcase = 0;
            DA.GetData(6, ref loadcase);

            bool optimizeAll = true;
            DA.GetData(7, ref optimizeAll);


            // Clamping example: with 3 load cases, 5 becomes 2 and -1 becomes 0; with no load
            // cases, 0 is used.
            sys.CurrentLoadCase = loadcase;

            if (sys.LoadCases.Count == 0)
            {
                sys.CurrentLoadCase = 0;
            }
            else
            {
                if (sys.CurrentLoadCase < 0)
                {
                    sys.CurrentLoadCase = 0;
                }
                else
                {
                    if (sys.CurrentLoadCase >= sys.LoadCases.Count)
                    {
                        sys.CurrentLoadCase = sys.LoadCases.Count - 1;
                    }
                }

            }

            // Set before either branch, so plain solves and optimization both use this factor.
            sys.DeadLoadFactor = SWC;

            if (resetflag)
            {
                // Restoring unit factors for beams and quads lets a reset solve undo any earlier
                // optimization; stiffness factors are reset only on this path.
                sys.ResetBeamStiffnessFactors(1.0);
                sys.ResetQuadStiffnessFactors(1.0);
                sys.SolveSystem();

                resetflag = false;
            }
            else
            {

                int beamiterations = 0;
                int quaditerations = 0;

                // Iteration counts are read only in this branch, so a reset solve ignores them.
                DA.GetData(2, ref beamiterations);
                DA.GetData(3, ref quaditerations);

                if ((beamiterations > 0) || (quaditerations > 0))
                {
                    // A progress window is opened before optimization but not before plain solves.
                    sys.LaunhProgressWindow();

                    // Quad iterations are the first argument and beam iterations the second;
                    // target and penalty are each passed twice, once per element kind.
                    sys.Optimization(quaditerations, beamiterations, optimizeAll, target, target, penalty, penalty);
                }
                else
                {
                    sys.SolveSystem();

                }

            }

            // The same system object that came in is sent out after being modified.
            DA.SetData(0, sys);
            DA.SetData(1, sys.MaximumDisplacement);
            DA.SetData(2, sys.TotalWeight);

            // Guards against a solve that runs before the custom attributes exist.
            if(MillAttributes!=null)
            {
                MillAttributes.TheMessage = "U=" + sys.MaximumDisplacement;
            }

            

            
        }
        #region I/O settings
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{cc8461cb-4021-4564-b91c-2b7137793166}");
            }
        }
        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.solver;
            }
        }
        #endregion
    }
}
