// The host's side of the Xamarin.Essentials stand-in: what the device reports (folders, app info,
// network, main thread) and what the app hands it (clipboard, share, browser, launcher).
using System;
using System.IO;
using System.Linq;

namespace Xamarin.Essentials.StandIn
{
    public static class DeviceState
    {
        private static readonly object Gate = new object();
        private static string _appDataDirectory = Path.Combine(Path.GetTempPath(), "essentials-device", "data");
        private static string _cacheDirectory = Path.Combine(Path.GetTempPath(), "essentials-device", "cache");
        private static NetworkAccess _access = NetworkAccess.Internet;
        private static ConnectionProfile[] _profiles = { ConnectionProfile.WiFi };

        /// <summary>The app's data folder. Setting it makes preferences read the new folder afresh.</summary>
        public static string AppDataDirectory
        {
            get => _appDataDirectory;
            set
            {
                if (string.IsNullOrWhiteSpace(value)) throw new ArgumentNullException(nameof(value));
                _appDataDirectory = value;
                Preferences.ResetCache();
            }
        }

        public static string CacheDirectory
        {
            get => _cacheDirectory;
            set => _cacheDirectory = string.IsNullOrWhiteSpace(value) ? throw new ArgumentNullException(nameof(value)) : value;
        }

        public static string VersionString { get; set; } = "1.0.0";

        public static string PackageName { get; } = "app.standin";

        /// <summary>Runs an action on the host's main thread. Unset: work runs inline.</summary>
        public static Action<Action> MainThreadDispatcher { get; set; }

        /// <summary>Tells whether the caller is on the host's main thread. Unset: no thread counts as main, so work goes to <see cref="MainThreadDispatcher"/>.</summary>
        public static Func<bool> IsMainThread { get; set; }

        /// <summary>Raised with (kind, text) for what the app hands the device: "clipboard", "share", "browser", "launcher".</summary>
        public static event Action<string, string> Handed;

        internal static NetworkAccess CurrentAccess
        {
            get
            {
                lock (Gate) return _access;
            }
        }

        internal static ConnectionProfile[] CurrentProfiles
        {
            get
            {
                lock (Gate) return _profiles;
            }
        }

        /// <summary>Sets the network the device reports; raises Connectivity.ConnectivityChanged when it changed.</summary>
        public static void SetNetwork(NetworkAccess access, params ConnectionProfile[] profiles)
        {
            var next = (profiles ?? Array.Empty<ConnectionProfile>()).Distinct().ToArray();
            bool changed;
            lock (Gate)
            {
                changed = access != _access || !next.SequenceEqual(_profiles);
                _access = access;
                _profiles = next;
            }
            if (changed) Connectivity.RaiseChanged();
        }

        internal static void Hand(string kind, string text) => Handed?.Invoke(kind, text);
    }
}
