// Stand-in for the host (Grasshopper): the undo namespace, which a using line of the plug-in names.
// Nothing in it is called, so it holds only the action type that the namespace is known by.
namespace Grasshopper.Kernel.Undo
{
    public interface IGH_UndoAction
    {
    }
}
