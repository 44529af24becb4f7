// Stand-in for the host (Grasshopper): document objects, the document and its solution, runtime messages.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GH_IO.Serialization;

namespace Grasshopper.Kernel
{
    public enum GH_Exposure { hidden = -1, primary = 2, secondary = 4, tertiary = 8, quarternary = 16, quinary = 32, senary = 64, septenary = 128 }
    public enum GH_ParamAccess { item, list, tree }
    /// <summary>
    /// Only None and Flatten exist in this stub; the host's GH_DataMapping also has Graft.
    /// </summary>
    public enum GH_DataMapping { None, Flatten }
    public enum GH_RuntimeMessageLevel { Blank = 0, Remark = 1, Warning = 10, Error = 20 }

    public interface IGH_DocumentObject
    {
        string Name { get; set; }
        string NickName { get; set; }
        string Description { get; set; }
        string Category { get; set; }
        string SubCategory { get; set; }
        Guid ComponentGuid { get; }
        GH_Exposure Exposure { get; }
        IGH_Attributes Attributes { get; set; }
        void CreateAttributes();
        GH_Document OnPingDocument();
        void ExpireSolution(bool recompute);
        bool Write(GH_IWriter writer);
        bool Read(GH_IReader reader);
    }

    public interface IGH_ActiveObject : IGH_DocumentObject
    {
        void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text);
        IList<string> RuntimeMessages(GH_RuntimeMessageLevel level);
    }

    public interface IGH_Component : IGH_ActiveObject
    {
        GH_ComponentParamServer Params { get; }
    }

    public interface IGH_PreviewArgs
    {
        Rhino.Display.DisplayPipeline Display { get; }
    }

    /// <summary>What the host hands to DrawViewportWires when it draws a viewport.</summary>
    public class GH_PreviewArgs : IGH_PreviewArgs
    {
        public GH_PreviewArgs(Rhino.Display.DisplayPipeline display) { Display = display; }
        public Rhino.Display.DisplayPipeline Display { get; }
    }

    public abstract class GH_InstanceDescription
    {
        protected GH_InstanceDescription() { }
        protected GH_InstanceDescription(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name; NickName = nickname; Description = description; Category = category; SubCategory = subCategory;
        }
        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
    }

    public abstract class GH_DocumentObject : GH_InstanceDescription, IGH_DocumentObject
    {
        protected IGH_Attributes m_attributes;
        internal GH_Document m_document;
        /// <summary>False while expired: the next solution of the document computes this object.</summary>
        internal bool m_solved;

        protected GH_DocumentObject() { }
        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }

        public abstract Guid ComponentGuid { get; }
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        protected virtual Bitmap Internal_Icon_24x24 => null;
        protected virtual Bitmap Icon => Internal_Icon_24x24;

        public virtual IGH_Attributes Attributes { get => m_attributes; set => m_attributes = value; }
        public abstract void CreateAttributes();
        public void OnAttributesChanged() { Attributes?.ExpireLayout(); }

        public virtual GH_Document OnPingDocument() => m_document;

        /// <summary>Marks this object and everything downstream of it for recomputing; recompute runs a new document solution.</summary>
        public virtual void ExpireSolution(bool recompute)
        {
            if (m_solved)
            {
                m_solved = false;
                ClearData();
                foreach (IGH_Param output in Outputs)
                    foreach (IGH_Param r in output.Recipients.ToList())
                        GH_ParamBase.Of(r).TopLevel.ExpireSolution(false);
            }
            if (recompute) OnPingDocument()?.NewSolution(false);
        }

        /// <summary>
        /// Only the nickname is written here, and Read restores only that; the host's document
        /// objects also store other fields, such as their instance id.
        /// </summary>
        public virtual bool Write(GH_IWriter writer)
        {
            writer.SetString("NickName", NickName);
            return true;
        }

        public virtual bool Read(GH_IReader reader)
        {
            if (reader.ItemExists("NickName")) NickName = reader.GetString("NickName");
            return true;
        }

        internal abstract IEnumerable<IGH_Param> Inputs { get; }
        internal abstract IEnumerable<IGH_Param> Outputs { get; }
        internal abstract void ClearData();
        internal abstract void Solve();
    }

    public abstract class GH_ActiveObject : GH_DocumentObject, IGH_ActiveObject
    {
        readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> m_messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();

        protected GH_ActiveObject() { }
        protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }

        public virtual void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            m_messages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));
        }

        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) =>
            m_messages.Where(m => m.Key == level).Select(m => m.Value).ToList();

        public virtual void ClearRuntimeMessages() { m_messages.Clear(); }
    }

    public class GH_Document
    {
        readonly List<IGH_DocumentObject> m_objects = new List<IGH_DocumentObject>();
        bool m_solving;

        public IList<IGH_DocumentObject> Objects => m_objects.AsReadOnly();

        /// <summary>Adds the object, gives it attributes and a layout and expires it; update runs a new solution.</summary>
        public bool AddObject(IGH_DocumentObject obj, bool update)
        {
            if (!(obj is GH_DocumentObject o) || m_objects.Contains(obj)) return false;
            m_objects.Add(obj);
            o.m_document = this;
            if (obj.Attributes == null) obj.CreateAttributes();
            obj.Attributes?.PerformLayout();
            obj.ExpireSolution(false);
            if (update) NewSolution(false);
            return true;
        }

        /// <summary>Computes every expired object, each after the objects its inputs are wired to.</summary>
        public void NewSolution(bool expireAllObjects)
        {
            if (expireAllObjects) foreach (IGH_DocumentObject o in m_objects.ToList()) o.ExpireSolution(false);
            // An expiry asked for during a solution is picked up by the loop below.
            if (m_solving) return;
            m_solving = true;
            try
            {
                List<GH_DocumentObject> todo;
                while ((todo = m_objects.Cast<GH_DocumentObject>().Where(o => !o.m_solved).ToList()).Count > 0)
                    foreach (GH_DocumentObject o in todo) SolveObject(o, new HashSet<GH_DocumentObject>());
            }
            finally { m_solving = false; }
        }

        static void SolveObject(GH_DocumentObject o, HashSet<GH_DocumentObject> path)
        {
            if (o.m_solved) return;
            if (!path.Add(o)) throw new InvalidOperationException("Recursive data stream at " + o.Name);
            foreach (IGH_Param input in o.Inputs)
                foreach (IGH_Param source in input.Sources)
                    SolveObject(GH_ParamBase.Of(source).TopLevel, path);
            path.Remove(o);
            o.Solve();
            o.m_solved = true;
        }
    }
}
