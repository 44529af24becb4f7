// Stand-in for the host (Grasshopper): GH_Component, its parameter managers and server, and the data access of a solve.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool SetData(int paramIndex, object data);
        bool SetDataList(int paramIndex, IEnumerable data);
        bool SetDataTree(int paramIndex, IGH_Structure tree);
    }

    public abstract class GH_Component : GH_ActiveObject, IGH_Component
    {
        /// <summary>Registers the inputs and outputs, as the host's constructor does.</summary>
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            Params = new GH_ComponentParamServer(this);
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }

        public GH_ComponentParamServer Params { get; }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);

        public override void CreateAttributes() { m_attributes = new GH_ComponentAttributes(this); }

        /// <summary>The host draws the outputs' geometry here; in the stand-in only the components' own overrides draw.</summary>
        public virtual void DrawViewportWires(IGH_PreviewArgs args) { }

        /// <summary>The host fills a component's context menu; the component adds its own items here.</summary>
        public virtual bool AppendMenuItems(ToolStripDropDown menu)
        {
            // Only the component's own items are added here. Grasshopper's GH_Component also adds
            // its standard items, such as the name field and the Preview, Enabled and Bake
            // entries, before it calls AppendAdditionalComponentMenuItems.
            AppendAdditionalComponentMenuItems(menu);
            return true;
        }

        protected virtual void AppendAdditionalComponentMenuItems(ToolStripDropDown menu) { }

        internal override IEnumerable<IGH_Param> Inputs => Params.Input;
        internal override IEnumerable<IGH_Param> Outputs => Params.Output;

        internal override void ClearData()
        {
            ClearRuntimeMessages();
            foreach (IGH_Param p in Params.Output) GH_ParamBase.Of(p).ClearData();
        }

        internal override void Solve()
        {
            ClearData();
            foreach (IGH_Param p in Params.Input) GH_ParamBase.Of(p).Collect();
            bool missing = false;
            foreach (IGH_Param p in Params.Input)
                if (!p.Optional && p.VolatileData.IsEmpty)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input parameter " + p.NickName + " failed to collect data");
                    missing = true;
                }
            if (!missing) new GH_StructureIterator(this).Run(SolveInstance);
        }

        public class GH_InputParamManager
        {
            readonly GH_Component m_owner;
            internal GH_InputParamManager(GH_Component owner) { m_owner = owner; }

            public int ParamCount => m_owner.Params.Input.Count;
            public IGH_Param this[int index] => m_owner.Params.Input[index];

            int Add(IGH_Param p, string name, string nickname, string description, GH_ParamAccess access, params object[] defaults)
            {
                p.Name = name; p.NickName = nickname; p.Description = description; p.Access = access;
                if (defaults.Length > 0) p.SetPersistentData(defaults);
                m_owner.Params.RegisterInputParam(p);
                return ParamCount - 1;
            }

            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_GenericObject(), name, nickname, description, access);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Number(), name, nickname, description, access);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double @default) => Add(new Param_Number(), name, nickname, description, access, @default);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, IEnumerable<double> @default) => Add(new Param_Number(), name, nickname, description, access, @default.Cast<object>().ToArray());
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Integer(), name, nickname, description, access);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int @default) => Add(new Param_Integer(), name, nickname, description, access, @default);
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool @default) => Add(new Param_Boolean(), name, nickname, description, access, @default);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_String(), name, nickname, description, access);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string @default) => Add(new Param_String(), name, nickname, description, access, @default);
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Point(), name, nickname, description, access);
            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Vector(), name, nickname, description, access);
            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access, Vector3d @default) => Add(new Param_Vector(), name, nickname, description, access, @default);
            public int AddIntervalParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Interval(), name, nickname, description, access);
            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Curve(), name, nickname, description, access);
            public int AddSurfaceParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Surface(), name, nickname, description, access);
            public int AddBrepParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Brep(), name, nickname, description, access);
            public int AddBoxParameter(string name, string nickname, string description, GH_ParamAccess access, Box @default) => Add(new Param_Box(), name, nickname, description, access, @default);
            public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Mesh(), name, nickname, description, access);
        }

        public class GH_OutputParamManager
        {
            readonly GH_Component m_owner;
            internal GH_OutputParamManager(GH_Component owner) { m_owner = owner; }

            public int ParamCount => m_owner.Params.Output.Count;

            int Add(IGH_Param p, string name, string nickname, string description, GH_ParamAccess access)
            {
                p.Name = name; p.NickName = nickname; p.Description = description; p.Access = access;
                m_owner.Params.RegisterOutputParam(p);
                return ParamCount - 1;
            }

            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_GenericObject(), name, nickname, description, access);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Number(), name, nickname, description, access);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Integer(), name, nickname, description, access);
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Point(), name, nickname, description, access);
            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Vector(), name, nickname, description, access);
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Plane(), name, nickname, description, access);
            public int AddIntervalParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Interval(), name, nickname, description, access);
            public int AddLineParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Line(), name, nickname, description, access);
            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Curve(), name, nickname, description, access);
            public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Mesh(), name, nickname, description, access);
            public void Register_ComplexParam(string name, string nickname, string description) => Add(new Param_Complex(), name, nickname, description, GH_ParamAccess.item);
            public void Register_ComplexParam(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Complex(), name, nickname, description, access);
            public void Register_LineParam(string name, string nickname, string description) => Add(new Param_Line(), name, nickname, description, GH_ParamAccess.item);
        }
    }

    public class GH_ComponentParamServer
    {
        readonly GH_Component m_owner;
        internal GH_ComponentParamServer(GH_Component owner) { m_owner = owner; }

        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();

        public bool RegisterInputParam(IGH_Param new_param) => Register(Input, new_param);
        public bool RegisterOutputParam(IGH_Param new_param) => Register(Output, new_param);

        bool Register(List<IGH_Param> list, IGH_Param p)
        {
            if (p == null || Input.Contains(p) || Output.Contains(p)) return false;
            GH_ParamBase.Of(p).Owner = m_owner;
            list.Add(p);
            return true;
        }

        public bool UnregisterInputParameter(IGH_Param param)
        {
            if (!Input.Remove(param)) return false;
            param.IsolateObject();
            GH_ParamBase.Of(param).Owner = null;
            return true;
        }

        public interface IGH_SyncObject { }

        sealed class SyncObject : IGH_SyncObject
        {
            internal List<IGH_Param> Params;
        }

        /// <summary>Remembers the current inputs and outputs so that Sync can tell which ones were dropped.</summary>
        public IGH_SyncObject EmitSyncObject() => new SyncObject { Params = Input.Concat(Output).ToList() };

        /// <summary>Cuts the wires of the parameters dropped since EmitSyncObject and redoes the layout.</summary>
        public void Sync(IGH_SyncObject obj)
        {
            foreach (IGH_Param p in ((SyncObject)obj).Params)
                if (!Input.Contains(p) && !Output.Contains(p)) p.IsolateObject();
            m_owner.Attributes?.ExpireLayout();
        }
    }

    /// <summary>
    /// The data access of one solve: item inputs iterate with longest-list matching, list inputs take
    /// the whole branch, branches pair up by index (the last one repeating).
    /// </summary>
    internal sealed class GH_StructureIterator : IGH_DataAccess
    {
        readonly GH_Component m_comp;
        IList[] m_current;
        GH_Path m_path;
        int m_iteration, m_count;

        internal GH_StructureIterator(GH_Component comp) { m_comp = comp; }

        internal void Run(Action<IGH_DataAccess> solve)
        {
            List<IGH_Param> ins = m_comp.Params.Input;
            int branches = Math.Max(1, ins.Select(p => p.VolatileData.PathCount).DefaultIfEmpty(0).Max());
            for (int b = 0; b < branches; b++)
            {
                m_current = new IList[ins.Count];
                m_path = null;
                int master = 0;
                for (int i = 0; i < ins.Count; i++)
                {
                    IGH_Structure tree = ins[i].VolatileData;
                    if (tree.PathCount == 0) { m_current[i] = new List<IGH_Goo>(); continue; }
                    GH_Path path = tree.Paths[Math.Min(b, tree.PathCount - 1)];
                    m_current[i] = tree.get_Branch(path);
                    if (tree.PathCount > master) { master = tree.PathCount; m_path = path; }
                }
                m_path = m_path ?? new GH_Path(0);
                m_count = 1;
                for (int i = 0; i < ins.Count; i++)
                    if (ins[i].Access == GH_ParamAccess.item) m_count = Math.Max(m_count, m_current[i].Count);
                for (m_iteration = 0; m_iteration < m_count; m_iteration++)
                {
                    try { solve(this); }
                    catch (Exception e) { m_comp.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception:" + e.Message); }
                }
            }
        }

        bool Check(List<IGH_Param> list, int index, string kind)
        {
            if (index >= 0 && index < list.Count) return true;
            m_comp.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, kind + " parameter index [" + index + "] too high or too low for Component " + m_comp.Name);
            return false;
        }

        bool Cast<T>(IGH_Goo goo, out T value)
        {
            value = default(T);
            if (goo == null) return false;
            if (goo is T t) { value = t; return true; }
            bool ok;
            if (typeof(IGH_Goo).IsAssignableFrom(typeof(T)))
            {
                ok = !typeof(T).IsAbstract && !typeof(T).IsInterface;
                if (ok) { value = (T)Activator.CreateInstance(typeof(T)); ok = ((IGH_Goo)value).CastFrom(goo); }
            }
            else ok = goo.CastTo(ref value);
            if (!ok) m_comp.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Data conversion failed from " + goo.TypeName + " to " + typeof(T).Name);
            return ok;
        }

        public bool GetData<T>(int index, ref T destination)
        {
            if (!Check(m_comp.Params.Input, index, "Input")) return false;
            IList branch = m_current[index];
            if (branch.Count == 0) return false;
            int i = m_comp.Params.Input[index].Access == GH_ParamAccess.item ? Math.Min(m_iteration, branch.Count - 1) : 0;
            if (!Cast(branch[i] as IGH_Goo, out T value)) return false;
            destination = value;
            return true;
        }

        public bool GetDataList<T>(int index, List<T> list)
        {
            if (!Check(m_comp.Params.Input, index, "Input")) return false;
            IList branch = m_current[index];
            if (m_comp.Params.Input[index].Access == GH_ParamAccess.item && branch.Count > 0)
                branch = new[] { branch[Math.Min(m_iteration, branch.Count - 1)] };
            if (branch.Count == 0) return false;
            foreach (object g in branch)
                if (Cast(g as IGH_Goo, out T value)) list.Add(value);
            return true;
        }

        GH_Path OutputPath(IGH_Param p) =>
            p.Access == GH_ParamAccess.item || m_count == 1 ? m_path : m_path.AppendElement(m_iteration);

        bool Put(int paramIndex, IEnumerable<object> items, GH_Path path)
        {
            if (!Check(m_comp.Params.Output, paramIndex, "Output")) return false;
            IGH_Param p = m_comp.Params.Output[paramIndex];
            if (path != null) GH_ParamBase.Of(p).EnsurePath(path);
            bool ok = true;
            foreach (object item in items)
            {
                IGH_Goo goo = item == null ? null : GH_ParamBase.Of(p).Coerce(item);
                if (item != null && goo == null)
                {
                    m_comp.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Data conversion failed from " + item.GetType().Name + " to " + p.TypeName);
                    ok = false;
                    continue;
                }
                GH_ParamBase.Of(p).Append(goo, path ?? OutputPath(p));
            }
            return ok;
        }

        public bool SetData(int paramIndex, object data) =>
            Put(paramIndex, new[] { data }, null);

        public bool SetDataList(int paramIndex, IEnumerable data) =>
            data != null && Put(paramIndex, data.Cast<object>(), null);

        /// <summary>Copies the tree branch by branch, keeping its paths (empty branches too).</summary>
        public bool SetDataTree(int paramIndex, IGH_Structure tree)
        {
            if (tree == null) return false;
            bool ok = true;
            foreach (GH_Path path in tree.Paths) ok &= Put(paramIndex, tree.get_Branch(path).Cast<object>(), path);
            return ok;
        }
    }
}
