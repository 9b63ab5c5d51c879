using System;
using System.Collections.Generic;
using System.Linq;
using GenshinCompanion.Core.Extensions;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Services;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>The map a place lies on.</summary>
    public class MapRegion
    {
        public MapRegion(string networkName) => NetworkName = networkName;

        /// <summary>The map's name on the server (what <see cref="MapEntry.Map"/> holds).</summary>
        public string NetworkName { get; }
    }

    /// <summary>The community view: the markers of the reports the server holds, and its filter sets.</summary>
    public class CommunityData
    {
        /// <summary>The filter set the user saved in the community view; null until then.</summary>
        public Dictionary<string, int> Theme { get; set; }

        /// <summary>The filter set without a saved one: every filter entry at its default.</summary>
        public Dictionary<string, int> DefaultTheme { get; } = new Dictionary<string, int>();

        public List<MapEntry> Markers { get; set; } = new List<MapEntry>();
    }

    /// <summary>A map entry as the community's latest report on its place shows it.</summary>
    public class CommunityMarker : MapEntry
    {
        public CommunityMarker(MapEntry entry, MapReport report)
        {
            Id = entry.Id;
            Map = entry.Map;
            Type = entry.Type;
            NameKey = entry.NameKey;
            Longitude = entry.Longitude;
            Latitude = entry.Latitude;
            Level = entry.Level;
            Report = report;
            Description = string.Format(Translate("MapPage_Community_ReportedBy"), report.Reporter, report.Time);
        }

        public MapReport Report { get; }

        public override string Name => base.Name + ": " + Translate("MapPage_Popup_Report_" + Report.Type);

        private static string Translate(string key) => new TranslateExtension { Text = key }.ProvideValue(null);
    }

    /// <summary>The markers of reported teleporters.</summary>
    public class TeleportComponent
    {
        private readonly HashSet<int> _despawned = new HashSet<int>();
        private readonly LocalUser _user;
        private readonly Action<string> _updateLayer;

        public TeleportComponent(LocalUser user, Action<string> updateLayer)
        {
            _user = user;
            _updateLayer = updateLayer;
        }

        /// <summary>The teleporter the user reported last.</summary>
        public MapEntry Reported { get; set; }

        /// <summary>
        /// Takes the reported teleporter's marker off the map: one reported revived until the map is opened again,
        /// one reported not present for as long as the user keeps that report.
        /// </summary>
        public void DespawnTeleporterMarker(bool revived)
        {
            if (Reported == null) return;
            if (revived) _despawned.Add(Reported.Id);
            _updateLayer(Reported.Type);
        }

        /// <summary>Tells whether an entry's marker is on the map, i.e. not taken off.</summary>
        public Func<MapEntry, bool> Shows()
        {
            var notPresent = _user.Reports(ReportEventArgs.ReportType.NotPresent);
            return entry => !_despawned.Contains(entry.Id)
                            && !notPresent.Any(p => p.Region == entry.Map && p.Location.X == entry.Longitude && p.Location.Y == entry.Latitude);
        }
    }
}
