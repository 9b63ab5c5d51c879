namespace GenshinCompanion.Core.Model.Settings
{
    /// <summary>The user's data privacy choices; each is allowed until the user says otherwise.</summary>
    public class DataPrivacySettings
    {
        public bool AllowPersonalizedAds { get; set; } = true;
        public bool AllowAnalyticsTracking { get; set; } = true;
        public bool AllowCrashesTracking { get; set; } = true;
        public bool AllowPushMessages { get; set; } = true;
    }
}
