using GenshinCompanion.Core.Extensions;
using SQLite;

namespace GenshinCompanion.Core.Model.Data
{
    /// <summary>A tip; part of the map data. Name and description are string keys (DB_*).</summary>
    public class TipsAndTricks
    {
        [PrimaryKey]
        public int Id { get; set; }

        [NotNull]
        public string NameKey { get; set; }

        [Ignore]
        public string Name => new TranslateExtension { Text = NameKey }.ProvideValue(null);

        public string DescriptionKey { get; set; }

        [Ignore]
        public string Description => new TranslateExtension { Text = DescriptionKey }.ProvideValue(null);
    }
}
