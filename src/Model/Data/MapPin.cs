using Mapsui;

namespace GenshinCompanion.Core.Model.Data
{
    /// <summary>A place the user reported, kept in the user's reports.</summary>
    public class MapPin
    {
        /// <summary>The place, in the map's coordinates (longitude, latitude).</summary>
        public MPoint Location { get; set; }

        /// <summary>The name on the server of the map the place lies on.</summary>
        public string Region { get; set; }

        /// <summary>True when the report tells of a state that lasts (dormant, not present), not of a change back (a revival).</summary>
        public bool TimeSpanReference { get; set; }
    }
}
