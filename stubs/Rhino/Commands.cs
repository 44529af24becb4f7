// Stand-in for the host (RhinoCommon): Rhino.Commands: the command result enum (the namespace is imported by project code).
namespace Rhino.Commands
{
    /// <summary>Outcome of a command.</summary>
    public enum Result { Success = 0, Cancel = 1, Nothing = 2, Failure = 3, UnknownCommand = 4, CancelModelessDialog = 5, ExitRhino = 0x0FFFFFFF }
}

