using System.Collections.Generic;

namespace GenshinCompanion.Core.Helpers
{
    /// <summary>A dictionary whose indexer answers default(TValue) for a missing key instead of throwing.</summary>
    public class SafeDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public new TValue this[TKey key]
        {
            get => TryGetValue(key, out var value) ? value : default;
            set => base[key] = value;
        }
    }
}
