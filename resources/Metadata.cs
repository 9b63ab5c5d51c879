using System.Collections.Generic;

namespace GenshinCompanion.Resources
{
    /// <summary>The app's fixed data: what purchases and shared links unlock, and credits.</summary>
    public static class Metadata
    {
        /// <summary>What every product id starts with; the rest is the product's short id.</summary>
        public const string ProductPrefix = "com.zalvavex.genshincompanion.";

        /// <summary>The key this app's sponsors are listed under on the server.</summary>
        public const string SponsorAppKey = "companion";

        private static readonly string[] FullUnlock = { "theme", "mode:master", "special:RemoveAds" };

        /// <summary>Visits of the install's share link needed (the key) for the unlocks (the value), in key order.</summary>
        public static readonly SortedDictionary<int, string[]> AffiliateUnlockMapping = new SortedDictionary<int, string[]>
        {
            { 1, new[] { "theme" } },
            { 3, new[] { "mode:master" } },
            { 5, new[] { "special:RemoveAds" } }
        };

        public static readonly HashSet<string> InAppPurchaseSubscriptionProductIdentifiers = new HashSet<string>
        {
            ProductPrefix + "unlockabo",
            ProductPrefix + "tipabo",
            ProductPrefix + "subfullunlock.monthly",
            ProductPrefix + "subfullunlock.quarterly",
            ProductPrefix + "subfullunlock.halfyearly",
            ProductPrefix + "subfullunlock.yearly",
            ProductPrefix + "suballfullunlock.monthly",
            ProductPrefix + "suballfullunlock.quarterly",
            ProductPrefix + "suballfullunlock.halfyearly",
            ProductPrefix + "suballfullunlock.yearly"
        };

        /// <summary>What each product unlocks; "special:RemoveAds" is the ad-removal flag.</summary>
        public static readonly Dictionary<string, string[]> InAppPurchaseUnlockMapping = new Dictionary<string, string[]>
        {
            { ProductPrefix + "removeads", new[] { "special:RemoveAds" } },
            { ProductPrefix + "unlockall", FullUnlock },
            { ProductPrefix + "tiptiny", new string[0] },
            { ProductPrefix + "tipsmall", new string[0] },
            { ProductPrefix + "tipbig", new string[0] },
            { ProductPrefix + "tipglorious", new string[0] },
            { ProductPrefix + "unlockabo", FullUnlock },
            { ProductPrefix + "tipabo", new string[0] },
            { ProductPrefix + "subfullunlock.monthly", FullUnlock },
            { ProductPrefix + "subfullunlock.quarterly", FullUnlock },
            { ProductPrefix + "subfullunlock.halfyearly", FullUnlock },
            { ProductPrefix + "subfullunlock.yearly", FullUnlock },
            { ProductPrefix + "suballfullunlock.monthly", FullUnlock },
            { ProductPrefix + "suballfullunlock.quarterly", FullUnlock },
            { ProductPrefix + "suballfullunlock.halfyearly", FullUnlock },
            { ProductPrefix + "suballfullunlock.yearly", FullUnlock }
        };

        /// <summary>Where volunteers translate the app; empty when there is no such project.</summary>
        public const string TranslationProjectUrl = "https://translate.example.org/project";

        public const string MoreFromDeveloperUrl = "https://apps.example.org/developer";

        public const string TranslatorsContent = "<b>Translations</b><br/>English: the app's team";

        /// <summary>The modes that stay locked until a "mode:{id}" unlock is held; a fresh set each call.</summary>
        public static HashSet<string> GetDefaultLockedModes() => new HashSet<string> { "master" };
    }
}
