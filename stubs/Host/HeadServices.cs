// Stand-in for the phone head's services: safe-area margins, the install's id, used libraries,
// older installs' data to migrate, and the app's database file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GenshinCompanion.Core.DependencyServices;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Services;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Host
{
    /// <summary>The phone's safe area: no margins, and they never change.</summary>
    public sealed class DeviceInfoService : IDeviceInfoService
    {
        public event EventHandler DeviceMarginsChanged { add { } remove { } }

        public Thickness GetDeviceMargins() => default;
    }

    public sealed class CoreService : ICoreService
    {
        /// <summary>Made once per install and kept in the data folder.</summary>
        public string GetIdentifier()
        {
            var path = Path.Combine(FileSystem.AppDataDirectory, "install-id");
            if (!File.Exists(path)) File.WriteAllText(path, Guid.NewGuid().ToString("N"));
            return File.ReadAllText(path).Trim();
        }

        public IEnumerable<UsedLibrary> GetUsedLibraries()
            => JsonConvert.DeserializeObject<List<UsedLibrary>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "libraries.json")));

        /// <summary>One migration per file in the data folder's "migrations" folder, in name order.</summary>
        public IEnumerable<SpecialMigration> GetSpecialMigrations()
        {
            var folder = Path.Combine(FileSystem.AppDataDirectory, "migrations");
            if (!Directory.Exists(folder)) return new List<SpecialMigration>();
            return Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => JsonConvert.DeserializeObject<SpecialMigration>(File.ReadAllText(f))).ToList();
        }
    }

    public sealed class SQLiteService : ISQLiteService, IDisposable
    {
        private SQLiteConnection _connection;

        /// <summary>The connection to the database file in the data folder, opened on first use.</summary>
        public SQLiteConnection GetConnection()
            => _connection ?? (_connection = new SQLiteConnection(Path.Combine(FileSystem.AppDataDirectory, "app.db3")));

        public void Dispose() => _connection?.Close();
    }
}
