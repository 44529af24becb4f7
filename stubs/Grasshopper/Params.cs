// Stand-in for the host (Grasshopper): parameters, their wires, typed-in (persistent) data and collected (volatile) data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public interface IGH_Param : IGH_ActiveObject
    {
        GH_ParamAccess Access { get; set; }
        bool Optional { get; set; }
        GH_DataMapping DataMapping { get; set; }
        string TypeName { get; }
        IList<IGH_Param> Sources { get; }
        IList<IGH_Param> Recipients { get; }
        void AddSource(IGH_Param source);
        void RemoveSource(IGH_Param source);
        void IsolateObject();
        IGH_Structure VolatileData { get; }
        /// <summary>Sets the typed-in data, each value converted to the parameter's goo.</summary>
        void SetPersistentData(params object[] values);
    }

    internal interface IGH_ParamInternals
    {
        GH_Component Owner { get; set; }
        GH_DocumentObject TopLevel { get; }
        List<IGH_Param> RecipientList { get; }
        IGH_Goo Coerce(object value);
        void Append(IGH_Goo goo, GH_Path path);
        void EnsurePath(GH_Path path);
        void ClearData();
        void Collect();
    }

    internal static class GH_ParamBase
    {
        internal static IGH_ParamInternals Of(IGH_Param p) => (IGH_ParamInternals)p;
    }

    public abstract class GH_Param<T> : GH_ActiveObject, IGH_Param, IGH_ParamInternals where T : class, IGH_Goo
    {
        readonly List<IGH_Param> m_sources = new List<IGH_Param>();
        readonly List<IGH_Param> m_recipients = new List<IGH_Param>();
        readonly GH_Structure<T> m_persistent = new GH_Structure<T>();
        readonly GH_Structure<T> m_data = new GH_Structure<T>();
        GH_Component m_owner;

        protected GH_Param(string name, string nickname, string description, string category, string subcategory, GH_ParamAccess access)
            : base(name, nickname, description, category, subcategory) { Access = access; }

        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }
        public GH_DataMapping DataMapping { get; set; }
        public virtual string TypeName => typeof(T) == typeof(IGH_Goo) ? "Generic Data" : typeof(T).Name.Substring(3);

        /// <summary>The host's parameters carry fixed ids; this stand-in derives one from the class name.</summary>
        public override Guid ComponentGuid
        {
            get { using (MD5 md5 = MD5.Create()) return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(GetType().FullName))); }
        }

        public IList<IGH_Param> Sources => m_sources.AsReadOnly();
        public IList<IGH_Param> Recipients => m_recipients.AsReadOnly();

        public void AddSource(IGH_Param source)
        {
            if (source == null || m_sources.Contains(source)) return;
            m_sources.Add(source);
            GH_ParamBase.Of(source).RecipientList.Add(this);
            ExpireSolution(false);
        }

        public void RemoveSource(IGH_Param source)
        {
            if (!m_sources.Remove(source)) return;
            GH_ParamBase.Of(source).RecipientList.Remove(this);
            ExpireSolution(false);
        }

        public void IsolateObject()
        {
            foreach (IGH_Param s in m_sources.ToList()) RemoveSource(s);
            foreach (IGH_Param r in m_recipients.ToList()) r.RemoveSource(this);
        }

        IGH_Structure IGH_Param.VolatileData => m_data;
        public GH_Structure<T> VolatileData => m_data;

        public void SetPersistentData(params object[] values)
        {
            m_persistent.Clear();
            foreach (object v in values ?? new object[0])
            {
                IGH_Goo g = Coerce(v);
                if (g == null) throw new ArgumentException("Cannot convert " + (v?.GetType().Name ?? "null") + " to " + TypeName);
                m_persistent.Append((T)g, new GH_Path(0));
            }
            ExpireSolution(false);
        }

        /// <summary>A value of this parameter's type, or null when the value does not convert.</summary>
        internal IGH_Goo Coerce(object value)
        {
            if (value is T t) return t;
            if (typeof(T) == typeof(IGH_Goo)) return GH_Conv.ToGoo(value);
            T goo = (T)Activator.CreateInstance(typeof(T));
            return goo.CastFrom(value) ? goo : null;
        }

        IGH_Goo IGH_ParamInternals.Coerce(object value) => Coerce(value);
        GH_Component IGH_ParamInternals.Owner { get => m_owner; set => m_owner = value; }
        GH_DocumentObject IGH_ParamInternals.TopLevel => (GH_DocumentObject)m_owner ?? this;
        List<IGH_Param> IGH_ParamInternals.RecipientList => m_recipients;
        void IGH_ParamInternals.Append(IGH_Goo goo, GH_Path path) { m_data.Append((T)goo, path); }
        void IGH_ParamInternals.EnsurePath(GH_Path path) { m_data.EnsurePath(path); }
        void IGH_ParamInternals.ClearData() { ClearData(); }
        void IGH_ParamInternals.Collect() { CollectData(); }

        public override GH_Document OnPingDocument() => m_owner?.OnPingDocument() ?? m_document;

        /// <summary>A parameter on a component expires its component.</summary>
        public override void ExpireSolution(bool recompute)
        {
            if (m_owner != null) m_owner.ExpireSolution(recompute);
            else base.ExpireSolution(recompute);
        }

        public override void CreateAttributes() { m_attributes = new GH_FloatingParamAttributes(this); }

        internal override IEnumerable<IGH_Param> Inputs => new IGH_Param[] { this };
        internal override IEnumerable<IGH_Param> Outputs => new IGH_Param[] { this };

        internal override void ClearData()
        {
            ClearRuntimeMessages();
            m_data.Clear();
        }

        /// <summary>Takes the data of the wired sources (converted to T), or the persistent data when unwired.</summary>
        internal virtual void CollectData()
        {
            ClearData();
            if (m_sources.Count == 0)
                foreach (GH_Path path in m_persistent.Paths) m_data.EnsurePath(path).AddRange(m_persistent[path]);
            foreach (IGH_Param source in m_sources)
                foreach (GH_Path path in source.VolatileData.Paths)
                {
                    List<T> branch = m_data.EnsurePath(path);
                    foreach (IGH_Goo g in source.VolatileData.get_Branch(path))
                    {
                        IGH_Goo c = g == null ? null : Coerce(g);
                        if (g != null && c == null)
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Data conversion failed from " + g.TypeName + " to " + TypeName);
                        branch.Add((T)c);
                    }
                }
            // Flatten is the only mapping applied here, moving every item into the single branch
            // {0}; the host also supports grafting.
            if (DataMapping == GH_DataMapping.Flatten)
            {
                List<T> all = m_data.FlattenData().ToList();
                m_data.Clear();
                m_data.EnsurePath(0).AddRange(all);
            }
        }

        internal override void Solve() { CollectData(); }
    }
}

namespace Grasshopper.Kernel.Parameters
{
    public class Param_GenericObject : GH_Param<IGH_Goo> { public Param_GenericObject() : base("Data", "D", "Contains a collection of generic data", "Params", "Primitive", GH_ParamAccess.item) { } }
    public class Param_Number : GH_Param<GH_Number> { public Param_Number() : base("Number", "Num", "Contains a collection of floating point numbers", "Params", "Primitive", GH_ParamAccess.item) { } }
    public class Param_Integer : GH_Param<GH_Integer> { public Param_Integer() : base("Integer", "Int", "Contains a collection of integer numbers", "Params", "Primitive", GH_ParamAccess.item) { } }
    public class Param_Boolean : GH_Param<GH_Boolean> { public Param_Boolean() : base("Boolean", "Bool", "Contains a collection of boolean values", "Params", "Primitive", GH_ParamAccess.item) { } }
    public class Param_String : GH_Param<GH_String> { public Param_String() : base("Text", "Txt", "Contains a collection of text fragments", "Params", "Primitive", GH_ParamAccess.item) { } }
    public class Param_Complex : GH_Param<GH_ComplexNumber> { public Param_Complex() : base("Complex", "C", "Contains a collection of complex numbers", "Params", "Primitive", GH_ParamAccess.item) { } }
    public class Param_Interval : GH_Param<GH_Interval> { public Param_Interval() : base("Domain", "Dom", "Contains a collection of numeric domains", "Params", "Primitive", GH_ParamAccess.item) { } }
    public class Param_Point : GH_Param<GH_Point> { public Param_Point() : base("Point", "Pt", "Contains a collection of three-dimensional points", "Params", "Geometry", GH_ParamAccess.item) { } }
    public class Param_Vector : GH_Param<GH_Vector> { public Param_Vector() : base("Vector", "Vec", "Contains a collection of three-dimensional vectors", "Params", "Geometry", GH_ParamAccess.item) { } }
    public class Param_Plane : GH_Param<GH_Plane> { public Param_Plane() : base("Plane", "Pln", "Contains a collection of three-dimensional axis-systems", "Params", "Geometry", GH_ParamAccess.item) { } }
    public class Param_Line : GH_Param<GH_Line> { public Param_Line() : base("Line", "Ln", "Contains a collection of line segments", "Params", "Geometry", GH_ParamAccess.item) { } }
    public class Param_Box : GH_Param<GH_Box> { public Param_Box() : base("Box", "Box", "Contains a collection of boxes", "Params", "Geometry", GH_ParamAccess.item) { } }
    public class Param_Curve : GH_Param<GH_Curve> { public Param_Curve() : base("Curve", "Crv", "Contains a collection of generic curves", "Params", "Geometry", GH_ParamAccess.item) { } }
    public class Param_Surface : GH_Param<GH_Surface> { public Param_Surface() : base("Surface", "Srf", "Contains a collection of generic surfaces", "Params", "Geometry", GH_ParamAccess.item) { } }
    public class Param_Brep : GH_Param<GH_Brep> { public Param_Brep() : base("Brep", "B", "Contains a collection of Breps (Boundary REPresentations)", "Params", "Geometry", GH_ParamAccess.item) { } }
    public class Param_Mesh : GH_Param<GH_Mesh> { public Param_Mesh() : base("Mesh", "M", "Contains a collection of polygon meshes", "Params", "Geometry", GH_ParamAccess.item) { } }
}
