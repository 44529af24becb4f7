/*
 * Base for components that read a reparameterized system. It registers a System input, unwraps it
 * in SolveInstance and passes an RReparam to the PostSolveInstance hook that subclasses override.
 * A missing input, or an object of another type, ends the solve without calling the hook.
 */
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System.Drawing;
using MillipedeShared;
using SawapanStatRhino;

namespace Millipede 
{
    /// <summary>
    /// This is the base type for components that read results from a reparameterized surface
    /// </summary>
    public abstract class ReparamTypeOutputComponent : GH_Component 
    {
        protected int BaseInputIndex;
        protected int BaseInputIndex2;

        public ReparamTypeOutputComponent(string Name, string NickName, string Description)
            : base(Name, NickName, Description, "Millipede", "Parameterization"){}

        public override void CreateAttributes()
        {
            m_attributes = new MillC_UICapsule(this);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Records the index the System input receives. With no earlier parameters this is 0
            // and BaseInputIndex2 is 1, the index of the next parameter a subclass adds after
            // calling this method.
            BaseInputIndex = pManager.ParamCount;
            pManager.AddGenericParameter("System", "System", "System", GH_ParamAccess.item);
            BaseInputIndex2 = pManager.ParamCount;
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ObjectWrapper ow = new GH_ObjectWrapper();
            if (!DA.GetData(BaseInputIndex, ref ow)) return;
            if (!(ow.Value is RReparam)) return;
            RReparam repsystem = ow.Value as RReparam;
            PostSolveInstance(repsystem, DA);
        }

        /// <summary>
        /// Empty by default, so a subclass that does not override it sets no outputs.
        /// </summary>
        protected virtual void PostSolveInstance(RReparam repsystem, IGH_DataAccess DA)
        {
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // Default icon for subclasses that do not override it.
                return Properties.Resources.reparam;
            }
        }
    }
}
