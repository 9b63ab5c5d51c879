using Newtonsoft.Json;

namespace GenshinCompanion.Core.Model.Data
{
    /// <summary>A marker the user placed on the map (type usermarker_*); kept in the save data of its mode.</summary>
    public class UserMarker : MapEntry
    {
        /// <summary>The name the user gave it.</summary>
        public string CustomName { get; set; }

        [JsonIgnore]
        public override string Name => CustomName;
    }
}
