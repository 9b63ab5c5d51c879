using GenshinCompanion.Core.Extensions;
using SQLite;

namespace GenshinCompanion.Core.Model.Data
{
    /// <summary>A speedrun category; its steps are the <see cref="SpeedrunStep"/>s naming it. Part of the map data.</summary>
    public class SpeedrunCategory
    {
        [PrimaryKey]
        public int Id { get; set; }

        /// <summary>The string key of the name (DB_*).</summary>
        [NotNull]
        public string NameKey { get; set; }

        [Ignore]
        public string Name => new TranslateExtension { Text = NameKey }.ProvideValue(null);
    }
}
