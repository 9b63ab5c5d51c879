using GenshinCompanion.Core.Extensions;
using SQLite;

namespace GenshinCompanion.Core.Model.Data
{
    /// <summary>A kind of map entry and the filter grouping it is listed under; part of the map data.</summary>
    public class MapEntryType
    {
        /// <summary>The type's id, e.g. "anemoculus" (what <see cref="MapEntry.Type"/> holds).</summary>
        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>The string key of the filter grouping (MapFilterGrouping_*).</summary>
        [NotNull]
        public string GroupingKey { get; set; }

        [Ignore]
        public string GroupingName => new TranslateExtension { Text = GroupingKey }.ProvideValue(null);

        /// <summary>The string key of the filter name (MapFilterEntry_*).</summary>
        [NotNull]
        public string NameKey { get; set; }

        [Ignore]
        public string Name => new TranslateExtension { Text = NameKey }.ProvideValue(null);
    }
}
