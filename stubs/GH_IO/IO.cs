// Stand-in for the host (GH_IO): a chunk of named values that a component writes and reads back.
using System.Collections.Generic;

namespace GH_IO.Serialization
{
    public interface GH_IWriter
    {
        void SetInt32(string item_name, int item_value);
        void SetString(string item_name, string item_value);
    }

    public interface GH_IReader
    {
        bool ItemExists(string name);
        string GetString(string name);
        bool TryGetInt32(string name, ref int value);
    }

    /// <summary>Holds the values in memory, so a Write into a chunk followed by a Read from it round-trips.</summary>
    public class GH_Chunk : GH_IWriter, GH_IReader
    {
        readonly Dictionary<string, object> m_items = new Dictionary<string, object>();

        public GH_Chunk(string name) { Name = name; }

        public string Name { get; }

        public void SetInt32(string item_name, int item_value) { m_items[item_name] = item_value; }
        public void SetString(string item_name, string item_value) { m_items[item_name] = item_value; }

        public bool ItemExists(string name) => m_items.ContainsKey(name);

        public string GetString(string name) => (string)Get(name);

        public bool TryGetInt32(string name, ref int value)
        {
            if (!(m_items.TryGetValue(name, out object v) && v is int i)) return false;
            value = i;
            return true;
        }

        object Get(string name)
        {
            if (!m_items.TryGetValue(name, out object v))
                throw new KeyNotFoundException("Item '" + name + "' does not exist in chunk '" + Name + "'");
            return v;
        }
    }
}
