using System;
using GenshinCompanion.Core.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GenshinCompanion.Core.Model.Data
{
    /// <summary>A user's report as the server keeps it: what, where, on which map, by whom and when (UTC, set by the server).</summary>
    public class MapReport
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public ReportEventArgs.ReportType Type { get; set; }
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public string Region { get; set; }
        public string Reporter { get; set; }
        public DateTime Time { get; set; }
    }
}
