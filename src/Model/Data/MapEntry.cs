using GenshinCompanion.Core.Extensions;
using SQLite;

namespace GenshinCompanion.Core.Model.Data
{
    /// <summary>A place on a map, of one <see cref="MapEntryType"/>; part of the map data.</summary>
    public class MapEntry
    {
        [PrimaryKey]
        public int Id { get; set; }

        /// <summary>The map the entry lies on, e.g. "overworld".</summary>
        [NotNull]
        public string Map { get; set; }

        /// <summary>The id of the entry's <see cref="MapEntryType"/>; also the name of its image ("{Type}.png").</summary>
        [NotNull, Indexed]
        public string Type { get; set; }

        /// <summary>The string key of the name (DB_*).</summary>
        [NotNull]
        public string NameKey { get; set; }

        [Ignore]
        public virtual string Name => new TranslateExtension { Text = NameKey }.ProvideValue(null);

        /// <summary>Free text, may be empty.</summary>
        public string Description { get; set; }

        public double Longitude { get; set; }

        public double Latitude { get; set; }

        /// <summary>The map level: 0 is the surface, below it negative.</summary>
        public int Level { get; set; }
    }
}
