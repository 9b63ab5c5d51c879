using GenshinCompanion.Core.Extensions;
using SQLite;

namespace GenshinCompanion.Core.Model.Data
{
    /// <summary>An enemy; part of the map data. The *Key members hold string keys (DB_ENEMIES_*), shown translated.</summary>
    public class Enemy
    {
        [PrimaryKey]
        public int Id { get; set; }

        /// <summary>The <see cref="MapEntryType.Id"/> whose image stands for the enemy.</summary>
        public string Type { get; set; }

        [NotNull]
        public string CategoryKey { get; set; }

        [Ignore]
        public string Category => new TranslateExtension { Text = CategoryKey }.ProvideValue(null);

        [NotNull]
        public string NameKey { get; set; }

        [Ignore]
        public string Name => new TranslateExtension { Text = NameKey }.ProvideValue(null);

        /// <summary>The picture's file name in the resources assembly, or null.</summary>
        public string Image { get; set; }

        [Ignore]
        public bool HasImage => !string.IsNullOrEmpty(Image);

        /// <summary>0 when unknown.</summary>
        public int HealthPoints { get; set; }

        [Ignore]
        public bool HasHealthPoints => HealthPoints > 0;

        /// <summary>Free text, may be empty.</summary>
        public string Description { get; set; }

        [Ignore]
        public bool HasDescription => !string.IsNullOrEmpty(Description);

        /// <summary>Free text, may be empty.</summary>
        public string Locations { get; set; }

        [Ignore]
        public bool HasLocations => !string.IsNullOrEmpty(Locations);

        public string DropsKey { get; set; }

        [Ignore]
        public string Drops => new TranslateExtension { Text = DropsKey }.ProvideValue(null);

        [Ignore]
        public bool HasDrops => !string.IsNullOrEmpty(DropsKey);
    }
}
