// Stand-in for the app's web server: the state it keeps (in memory, or in a JSON file when --state is given).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Backend
{
    public sealed class SponsorEntry
    {
        public string App { get; set; }
        public string Name { get; set; }
        public string Mail { get; set; }
        public int Count { get; set; }
        public decimal Value { get; set; }
    }

    public sealed class ReportEntry
    {
        public string Type { get; set; }
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public string Region { get; set; }
        public string Reporter { get; set; }
        public DateTime Time { get; set; }
    }

    public sealed class BackendState
    {
        public HashSet<string> Ids { get; set; } = new HashSet<string>();
        public Dictionary<string, int> Visits { get; set; } = new Dictionary<string, int>();
        public List<SponsorEntry> Sponsors { get; set; } = new List<SponsorEntry>();
        public Dictionary<string, string> Saves { get; set; } = new Dictionary<string, string>();
        public List<ReportEntry> Reports { get; set; } = new List<ReportEntry>();

        private string _file;

        public static BackendState Load(string folder)
        {
            if (string.IsNullOrEmpty(folder))
                return new BackendState();
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, "backend-state.json");
            var state = File.Exists(file)
                ? JsonSerializer.Deserialize<BackendState>(File.ReadAllText(file)) ?? new BackendState()
                : new BackendState();
            state._file = file;
            return state;
        }

        // Callers hold the lock on this object.
        public void Save()
        {
            if (_file == null)
                return;
            var tmp = _file + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(this));
            File.Move(tmp, _file, true);
        }
    }
}
