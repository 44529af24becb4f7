// Stand-in for the host (Grasshopper): data trees, a sorted map from GH_Path to a branch list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    /// <summary>A branch address such as {0;2}; paths sort element by element, shorter first on a tie.</summary>
    public sealed class GH_Path : IComparable<GH_Path>, IEquatable<GH_Path>
    {
        readonly int[] m_indices;

        public GH_Path(params int[] args) { m_indices = (int[])(args ?? new int[0]).Clone(); }

        public int Length => m_indices.Length;

        public GH_Path AppendElement(int index) => new GH_Path(m_indices.Concat(new[] { index }).ToArray());

        public int CompareTo(GH_Path other)
        {
            for (int i = 0; i < Math.Min(Length, other.Length); i++)
                if (m_indices[i] != other.m_indices[i]) return m_indices[i].CompareTo(other.m_indices[i]);
            return Length.CompareTo(other.Length);
        }

        public bool Equals(GH_Path other) => other != null && CompareTo(other) == 0;
        public override bool Equals(object obj) => Equals(obj as GH_Path);
        public override int GetHashCode() => m_indices.Aggregate(17, (h, i) => h * 31 + i);
        public override string ToString() => "{" + string.Join(";", m_indices) + "}";
    }

    public interface IGH_Structure
    {
        IList<GH_Path> Paths { get; }
        int PathCount { get; }
        bool IsEmpty { get; }
        IList get_Branch(GH_Path path);
        IEnumerable<IGH_Goo> AllData(bool skipNulls);
    }

    public class GH_Structure<T> : IGH_Structure where T : IGH_Goo
    {
        readonly SortedList<GH_Path, List<T>> m_data = new SortedList<GH_Path, List<T>>();

        public IList<GH_Path> Paths => m_data.Keys;
        public int PathCount => m_data.Count;
        public int DataCount => m_data.Values.Sum(b => b.Count);
        public bool IsEmpty => DataCount == 0;

        public List<T> this[GH_Path path] => m_data.TryGetValue(path, out List<T> b) ? b : null;
        public IList get_Branch(GH_Path path) => this[path];

        public List<T> EnsurePath(params int[] path) => EnsurePath(new GH_Path(path));
        public List<T> EnsurePath(GH_Path path)
        {
            if (!m_data.TryGetValue(path, out List<T> b)) m_data.Add(path, b = new List<T>());
            return b;
        }

        public void Append(T data, GH_Path path) { EnsurePath(path).Add(data); }
        public void Clear() { m_data.Clear(); }

        public IEnumerable<IGH_Goo> AllData(bool skipNulls) =>
            m_data.Values.SelectMany(b => b).Where(g => !skipNulls || g != null).Cast<IGH_Goo>();

        public IEnumerable<T> FlattenData() => m_data.Values.SelectMany(b => b);
    }
}
