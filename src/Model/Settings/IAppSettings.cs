using System.Collections.Generic;
using GenshinCompanion.Core.Helpers;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Resources;

namespace GenshinCompanion.Core.Model.Settings
{
    /// <summary>The app's stored settings.</summary>
    public interface IAppSettings
    {
        /// <summary>The default of each setting, keyed by the setting's name.</summary>
        IReadOnlyDictionary<string, object> DefaultUserValues { get; }

        int AppStartCounter { get; set; }
        bool VerifiedUniqueID { get; set; }
        HashSet<string> PurchasedUnlocks { get; set; }
        bool RemoveAds { get; set; }
        bool IsAboUnlock { get; set; }
        /// <summary>Each purchase's verify data (JSON), keyed by product id.</summary>
        SafeDictionary<string, string> UnlockVerifyData { get; set; }
        /// <summary>True once the validation interval has passed since the last validation round, which this starts.</summary>
        bool RequiresNewPurchaseValidation { get; }
        Theme SelectedAppTheme { get; set; }
        string ActiveMode { get; set; }
        /// <summary>The save data of each mode, keyed by mode id; kept through ISaveDataService.</summary>
        Dictionary<string, SaveData> ModeSaveData { get; set; }
        bool AndroidNavigationTutorialShown { get; set; }
        MapInteraction MapInteraction { get; set; }
        MapInteraction AddUserMarkerAction { get; set; }
        MapLevelSelector MapLevelSelector { get; set; }
        bool ShowAddUserMarker { get; set; }
        /// <summary>The map filter: the chosen value index of each filter entry, keyed by the entry's key; a missing entry has its default.</summary>
        Dictionary<string, int> MapFilter { get; set; }
        DataPrivacySettings DataPrivacySettings { get; set; }
        /// <summary>Whether the user's map reports are sent to the server.</summary>
        bool UserSync { get; set; }
        /// <summary>The names of the install's local user, shown with the reports the user sends.</summary>
        string UserForename { get; set; }
        string UserSurname { get; set; }
        /// <summary>The places the user reported, by kind of report, oldest first.</summary>
        Dictionary<ReportEventArgs.ReportType, List<MapPin>> UserReports { get; set; }
        /// <summary>The address of the app's web server.</summary>
        string ServerAddress { get; set; }
    }
}
