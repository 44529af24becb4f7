/*
 * Builds a Grasshopper document in code: each component joins one shared document, gets fixed
 * input values and is linked output to input. One solution then runs the chain from material
 * through solver to the result components, whose outputs are printed. All wiring must happen
 * before NewSolution, and outputs are only read after it.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Millipede;
using Rhino.Geometry;

/// <summary>
/// A steel portal frame (columns 3 m, beam 4 m, hollow circular section, fixed feet) with 10 kN down at mid-span
/// and 2 kN sideways at a corner, built from the components as the host would wire them, then solved and read.
/// </summary>
static class Program
{
    static readonly GH_Document Doc = new GH_Document();

    /// <summary>
    /// Argument i becomes the persistent data of input i; a null argument skips that input so it
    /// can be wired or keep its default.
    /// </summary>
    static T Add<T>(T c, params object[] typedIn) where T : GH_Component
    {
        Doc.AddObject(c, false);
        for (int i = 0; i < typedIn.Length; i++) if (typedIn[i] != null) c.Params.Input[i].SetPersistentData(typedIn[i]);
        return c;
    }

    static void Wire(GH_Component to, int input, params GH_Component[] from)
    {
        foreach (GH_Component c in from) to.Params.Input[input].AddSource(c.Params.Output[0]);
    }

    static object[] Out(GH_Component c, int output)
    {
        // Flattens the solved output tree, skipping nulls, and unwraps each item to its plain
        // value.
        return c.Params.Output[output].VolatileData.AllData(true).Select(g => g.ScriptVariable()).ToArray();
    }

    static void Main()
    {
        var section = Add(new MillC_StockCrossSection());
        Wire(section, 0, Add(new MillC_StockMaterial()));
        var curves = Add(new MillC_FEFrameCurves());
        // The three lines share (0,0,3) and (4,0,3), which merge into single corner nodes.
        curves.Params.Input[0].SetPersistentData(new LineCurve(new Point3d(0, 0, 0), new Point3d(0, 0, 3)), new LineCurve(new Point3d(0, 0, 3), new Point3d(4, 0, 3)), new LineCurve(new Point3d(4, 0, 3), new Point3d(4, 0, 0)));
        Wire(curves, 1, section);
        var feet = Add(new MillC_FEPointSupports());
        feet.Params.Input[0].SetPersistentData(new Point3d(0, 0, 0), new Point3d(4, 0, 0));
        var model = Add(new MillC_FEASystem());
        // The mid-span point (2,0,3) lies on the beam curve, so the beam is split there and that
        // node takes the load.
        Wire(model, 0, curves, feet, Add(new MillC_FEPointLoads(), new Point3d(2, 0, 3), new Vector3d(0, 0, -10000)), Add(new MillC_FEPointLoads(), new Point3d(0, 0, 3), new Vector3d(2000, 0, 0)));
        var solver = Add(new MillC_FESolver());
        Wire(solver, 0, model);
        var nodes = Add(new MillC_FEResultNodes());
        var frames = Add(new MillC_FEResultFrames());
        Wire(nodes, 0, solver);
        Wire(frames, 0, solver);
        Doc.NewSolution(false);

        foreach (string m in solver.RuntimeMessages(GH_RuntimeMessageLevel.Error)) Console.WriteLine("Error: " + m);
        Console.WriteLine("Max Deflection [m]: " + Out(solver, 1).FirstOrDefault() + "   Weight [N]: " + Out(solver, 2).FirstOrDefault());
        object[] p = Out(nodes, 0), u = Out(nodes, 1);
        for (int i = 0; i < p.Length; i++) Console.WriteLine("Node " + i + " at (" + p[i] + "): displacement (" + u[i] + ")");
        object[] f0 = Out(frames, 0), m0 = Out(frames, 2), s = Out(frames, 4);
        for (int i = 0; i < f0.Length; i++) Console.WriteLine("Frame " + i + ": start force (" + f0[i] + ") N, start moment (" + m0[i] + ") Nm, max stress " + s[i] + " Pa");
    }
}
