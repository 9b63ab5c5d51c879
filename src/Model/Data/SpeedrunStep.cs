using GenshinCompanion.Core.Extensions;
using SQLite;

namespace GenshinCompanion.Core.Model.Data
{
    /// <summary>One step of a speedrun category; a category's steps run in <see cref="Id"/> order. Part of the map data.</summary>
    public class SpeedrunStep
    {
        [PrimaryKey]
        public int Id { get; set; }

        /// <summary>The <see cref="SpeedrunCategory.Id"/> of the step's category.</summary>
        [Indexed]
        public int CategoryId { get; set; }

        /// <summary>The string key of the name (DB_*).</summary>
        [NotNull]
        public string NameKey { get; set; }

        [Ignore]
        public string Name => new TranslateExtension { Text = NameKey }.ProvideValue(null);

        /// <summary>The image's file name in the resources assembly, or null.</summary>
        public string Icon { get; set; }
    }
}
