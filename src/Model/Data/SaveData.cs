using System.Collections.Generic;

namespace GenshinCompanion.Core.Model.Data
{
    /// <summary>The user's progress in one mode.</summary>
    public class SaveData
    {
        /// <summary>The ids of the map entries marked done.</summary>
        public HashSet<int> DoneEntries { get; set; } = new HashSet<int>();

        /// <summary>The markers the user placed on the map.</summary>
        public List<UserMarker> UserMarkers { get; set; } = new List<UserMarker>();
    }
}
