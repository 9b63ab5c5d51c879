/*
 * Every property reads or writes the device preferences directly on each access, with nothing
 * cached. Flags and texts are stored as native preference values, enums as their int values, and
 * collections as JSON strings. Each preference key is the property's name, so renaming a property
 * loses the value already stored under it. The user-facing defaults come from DefaultUserValues,
 * while the internal flags default to false or zero inline.
 */
using System;
using System.Collections.Generic;
using GenshinCompanion.Core.Helpers;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Resources;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace GenshinCompanion.Core.Model.Settings
{
    /// <summary>The settings, kept in the device's preferences.</summary>
    public class AppSettings : IAppSettings
    {
        private static readonly TimeSpan PurchaseValidationInterval = TimeSpan.FromDays(7);
        private const string LastPurchaseValidationKey = "LastPurchaseValidation";

        /// <summary>
        /// Getters cast these entries back to the property's type, so an entry's boxed type must
        /// match its property exactly, or the unboxing cast throws.
        /// </summary>
        public IReadOnlyDictionary<string, object> DefaultUserValues { get; } = new Dictionary<string, object>
        {
            { nameof(SelectedAppTheme), Theme.Default },
            { nameof(ActiveMode), "standard" },
            { nameof(MapInteraction), Model.Settings.MapInteraction.SingleTap },
            { nameof(AddUserMarkerAction), Model.Settings.MapInteraction.LongTap },
            { nameof(MapLevelSelector), Model.Settings.MapLevelSelector.RightBoth },
            { nameof(ShowAddUserMarker), true },
            { nameof(UserSync), true },
            { nameof(UserForename), "Player" },
            { nameof(UserSurname), "" },
            { nameof(ServerAddress), "http://127.0.0.1:5080/" }
        };

        public int AppStartCounter
        {
            get => Preferences.Get(nameof(AppStartCounter), 0);
            set => Preferences.Set(nameof(AppStartCounter), value);
        }

        public bool VerifiedUniqueID
        {
            get => Preferences.Get(nameof(VerifiedUniqueID), false);
            set => Preferences.Set(nameof(VerifiedUniqueID), value);
        }

        /// <summary>
        /// Each read deserializes a new set, so adding to the returned set stores nothing until the
        /// set is assigned back.
        /// </summary>
        public HashSet<string> PurchasedUnlocks
        {
            get => GetJson(nameof(PurchasedUnlocks), new HashSet<string>());
            set => SetJson(nameof(PurchasedUnlocks), value);
        }

        public bool RemoveAds
        {
            get => Preferences.Get(nameof(RemoveAds), false);
            set => Preferences.Set(nameof(RemoveAds), value);
        }

        public bool IsAboUnlock
        {
            get => Preferences.Get(nameof(IsAboUnlock), false);
            set => Preferences.Set(nameof(IsAboUnlock), value);
        }

        /// <summary>
        /// Deserialized as a SafeDictionary, so a missing key reads as null instead of throwing.
        /// </summary>
        public SafeDictionary<string, string> UnlockVerifyData
        {
            get => GetJson(nameof(UnlockVerifyData), new SafeDictionary<string, string>());
            set => SetJson(nameof(UnlockVerifyData), value);
        }

        /// <summary>
        /// Reading this has a side effect: when it answers true, it stamps the current time, so
        /// later reads within seven days answer false. The first read ever compares against
        /// DateTime.MinValue and answers true. For example, last validated on day 0: a read on day
        /// 8 answers true and stores day 8, and a read on day 10 answers false.
        /// </summary>
        public bool RequiresNewPurchaseValidation
        {
            get
            {
                var now = DateTime.UtcNow;
                if (now - Preferences.Get(LastPurchaseValidationKey, DateTime.MinValue) < PurchaseValidationInterval) return false;
                Preferences.Set(LastPurchaseValidationKey, now);
                return true;
            }
        }

        /// <summary>
        /// Stored as an int, so reordering or renumbering the Theme members changes what stored
        /// values mean; the same holds for the other enum settings.
        /// </summary>
        public Theme SelectedAppTheme
        {
            get => (Theme)Preferences.Get(nameof(SelectedAppTheme), (int)(Theme)DefaultUserValues[nameof(SelectedAppTheme)]);
            set => Preferences.Set(nameof(SelectedAppTheme), (int)value);
        }

        public string ActiveMode
        {
            get => Preferences.Get(nameof(ActiveMode), (string)DefaultUserValues[nameof(ActiveMode)]);
            set => Preferences.Set(nameof(ActiveMode), value);
        }

        /// <summary>
        /// Keyed by mode id, like ActiveMode; as with every JSON-backed setting, changes to the
        /// returned dictionary persist only when it is assigned back.
        /// </summary>
        public Dictionary<string, SaveData> ModeSaveData
        {
            get => GetJson(nameof(ModeSaveData), new Dictionary<string, SaveData>());
            set => SetJson(nameof(ModeSaveData), value);
        }

        public bool AndroidNavigationTutorialShown
        {
            get => Preferences.Get(nameof(AndroidNavigationTutorialShown), false);
            set => Preferences.Set(nameof(AndroidNavigationTutorialShown), value);
        }

        public MapInteraction MapInteraction
        {
            get => (MapInteraction)Preferences.Get(nameof(MapInteraction), (int)(MapInteraction)DefaultUserValues[nameof(MapInteraction)]);
            set => Preferences.Set(nameof(MapInteraction), (int)value);
        }

        public MapInteraction AddUserMarkerAction
        {
            get => (MapInteraction)Preferences.Get(nameof(AddUserMarkerAction), (int)(MapInteraction)DefaultUserValues[nameof(AddUserMarkerAction)]);
            set => Preferences.Set(nameof(AddUserMarkerAction), (int)value);
        }

        public MapLevelSelector MapLevelSelector
        {
            get => (MapLevelSelector)Preferences.Get(nameof(MapLevelSelector), (int)(MapLevelSelector)DefaultUserValues[nameof(MapLevelSelector)]);
            set => Preferences.Set(nameof(MapLevelSelector), (int)value);
        }

        public bool ShowAddUserMarker
        {
            get => Preferences.Get(nameof(ShowAddUserMarker), (bool)DefaultUserValues[nameof(ShowAddUserMarker)]);
            set => Preferences.Set(nameof(ShowAddUserMarker), value);
        }

        public Dictionary<string, int> MapFilter
        {
            get => GetJson(nameof(MapFilter), new Dictionary<string, int>());
            set => SetJson(nameof(MapFilter), value);
        }

        public DataPrivacySettings DataPrivacySettings
        {
            get => GetJson(nameof(DataPrivacySettings), new DataPrivacySettings());
            set => SetJson(nameof(DataPrivacySettings), value);
        }

        public bool UserSync
        {
            get => Preferences.Get(nameof(UserSync), (bool)DefaultUserValues[nameof(UserSync)]);
            set => Preferences.Set(nameof(UserSync), value);
        }

        public string UserForename
        {
            get => Preferences.Get(nameof(UserForename), (string)DefaultUserValues[nameof(UserForename)]);
            set => Preferences.Set(nameof(UserForename), value);
        }

        public string UserSurname
        {
            get => Preferences.Get(nameof(UserSurname), (string)DefaultUserValues[nameof(UserSurname)]);
            set => Preferences.Set(nameof(UserSurname), value);
        }

        public Dictionary<ReportEventArgs.ReportType, List<MapPin>> UserReports
        {
            get => GetJson(nameof(UserReports), new Dictionary<ReportEventArgs.ReportType, List<MapPin>>());
            set => SetJson(nameof(UserReports), value);
        }

        public string ServerAddress
        {
            get => Preferences.Get(nameof(ServerAddress), (string)DefaultUserValues[nameof(ServerAddress)]);
            set => Preferences.Set(nameof(ServerAddress), value);
        }

        /// <summary>
        /// A missing key gives the caller's default, freshly built on each call; otherwise the
        /// stored JSON is deserialized into a new object.
        /// </summary>
        private static T GetJson<T>(string key, T defaultValue)
        {
            var json = Preferences.Get(key, (string)null);
            return json == null ? defaultValue : JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Overwrites the whole stored value with the serialized object.
        /// </summary>
        private static void SetJson<T>(string key, T value) => Preferences.Set(key, JsonConvert.SerializeObject(value));
    }
}
