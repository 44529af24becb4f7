using System.Linq;
using Grasshopper.Kernel;

// Mono's WinForms and libgdiplus are not thread-safe (text drawing and X set-up crash the test host now and then): the test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Millipede.Tests
{
    /// <summary>
    /// The host's part in the tests: solving components in a document and reading their outputs.
    /// </summary>
    internal static class Run
    {
        /// <summary>The plain values of an output, as a wired recipient would read them.</summary>
        internal static object[] Values(IGH_Param p)
        {
            return p.VolatileData.AllData(true).Select(g => g.ScriptVariable()).ToArray();
        }

        internal static T Solved<T>(GH_Document doc, T component) where T : IGH_DocumentObject
        {
            doc.AddObject(component, false);
            doc.NewSolution(false);
            return component;
        }
    }
}
