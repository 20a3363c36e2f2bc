// Stand-in for GH_IO (Grasshopper's file layer): the writer and reader components save their state with, held in memory.
namespace GH_IO.Serialization
{
    public interface GH_IWriter { void SetString(string itemName, string itemValue); }
    public interface GH_IReader { string GetString(string itemName); }

    public class GH_Chunk : GH_IWriter, GH_IReader
    {
        readonly Dictionary<string, string> items = new();
        public void SetString(string itemName, string itemValue) => items[itemName] = itemValue;
        public string GetString(string itemName) => items.TryGetValue(itemName, out var v) ? v : null;
    }
}
