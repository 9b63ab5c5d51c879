using System.Collections.Generic;

namespace GenshinCompanion.Core.Model.Data
{
    /// <summary>One download option's map data file as the server sends it (JSON, one list per table).</summary>
    public class MapData
    {
        public List<MapEntryType> Types { get; set; } = new List<MapEntryType>();
        public List<Mode> Modes { get; set; } = new List<Mode>();
        public List<MapEntry> Entries { get; set; } = new List<MapEntry>();
        public List<SpeedrunCategory> SpeedrunCategories { get; set; } = new List<SpeedrunCategory>();
        public List<SpeedrunStep> SpeedrunSteps { get; set; } = new List<SpeedrunStep>();
        public List<Enemy> Enemies { get; set; } = new List<Enemy>();
        public List<TipsAndTricks> TipsAndTricks { get; set; } = new List<TipsAndTricks>();
    }
}
