using GenshinCompanion.Core.Extensions;
using SQLite;

namespace GenshinCompanion.Core.Model.Data
{
    /// <summary>A game mode; each has its own save data. Part of the map data.</summary>
    public class Mode
    {
        /// <summary>The mode's id, e.g. "standard" (what <c>IAppSettings.ActiveMode</c> holds).</summary>
        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>The string key of the name (DB_MODES_*).</summary>
        [NotNull]
        public string NameKey { get; set; }

        [Ignore]
        public string Name => new TranslateExtension { Text = NameKey }.ProvideValue(null);
    }
}
