/*
 * Application class for an MvvmCross Xamarin.Forms app that runs the startup, sleep and resume
 * lifecycle. On start and on resume it re-checks stored purchase records, fixes settings that
 * depend on unlocks, publishes a lifecycle status message and acknowledges open purchases when
 * online. Start also counts launches, grants affiliate unlocks by referral count, applies the
 * saved theme and may show an Android tutorial. The static helpers find the current page or view
 * model through the flyout's detail navigation page. The static CheckPurchases flag stops a
 * verification pass from starting while another is still awaiting, for example a resume arriving
 * during the start pass.
 */
using FFImageLoading;
using GenshinCompanion.Core.DependencyServices;
using GenshinCompanion.Core.Helpers;
using GenshinCompanion.Core.Model.Messages;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Core.ViewModels;
using GenshinCompanion.Resources;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MvvmCross;
using MvvmCross.Forms.Core;
using MvvmCross.Forms.Views;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GenshinCompanion.Core {
    public partial class FormsApp : MvxFormsApplication {
        public static bool CheckPurchases { get; private set; }
        /// <summary>
        /// Set true once OnStart finishes (even after an error, via finally) and after OnResume
        /// publishes its message; OnSleep sets it false.
        /// </summary>
        public static bool ApplicationLoaded { get; private set; }

        public FormsApp() {
            this.InitializeComponent();
            // Adding the template dictionary to MergedDictionaries lets its resources be looked up
            // through the application's resources.
            this.Resources.MergedDictionaries.Add(new Templates.EnemyTemplate());
        }

        public static Xamarin.Forms.NavigationPage GetCurrentNavigationPage() {
            // Returns null unless the main page is a FlyoutPage whose Detail is a NavigationPage,
            // so every helper below yields null or default in any other layout.
            if (Xamarin.Forms.Application.Current.MainPage is FlyoutPage flyoutPage && flyoutPage.Detail is NavigationPage navigationPage) return navigationPage;
            return null;
        }

        public static TPage GetCurrentActivePage<TPage>() where TPage : Page {
            // Only the top page of the navigation stack is checked, and only if it is a TPage.
            if (GetCurrentNavigationPage()?.CurrentPage is TPage page) return page;
            return null;
        }

        public static IMvxViewModel GetCurrentActiveViewModel() {
            // A content page is tried before a tabbed page.
            if (GetCurrentActivePage<MvxContentPage>()?.ViewModel is IMvxViewModel cvm) return cvm;
            if (GetCurrentActivePage<MvxTabbedPage>()?.ViewModel is IMvxViewModel tvm) return tvm;
            return null;
        }

        public static TViewModel GetCurrentActiveViewModel<TViewModel>() where TViewModel : IMvxViewModel {
            IMvxViewModel viewModel = GetCurrentActivePage<MvxContentPage>()?.ViewModel;
            if (viewModel is TViewModel tvm1) return tvm1;
            viewModel = GetCurrentActivePage<MvxTabbedPage>()?.ViewModel;
            if (viewModel is TViewModel tvm2) return tvm2;
            // Reached when neither page exists or their view model is of another type; for
            // reference types this is null.
            return default(TViewModel);
        }

        protected override void OnStart() {
            try {
                IAppSettings appSettings = Mvx.IoCProvider.Resolve<IAppSettings>();
                // Counted only here, so resumes do not count as launches.
                appSettings.AppStartCounter += 1;

                // The two checks are async void and return to this method at their first await, so
                // ValidateSettings may run against unlocks that a pending verification later
                // removes.
                CheckAboUnlock(appSettings);
                CheckUnlocks(appSettings);
                ValidateSettings(appSettings);

                base.OnStart();
                IMvxMessenger messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
                _ = messenger.Publish(new AppStatus(this, AppStatus.StatusChange.Start));

                if (Connectivity.NetworkAccess == NetworkAccess.Internet) {
                    IInAppPurchaseService inAppPurchaseService = Mvx.IoCProvider.Resolve<IInAppPurchaseService>();
                    inAppPurchaseService.AcknowledgeConsumeOpenPurchases();
                }

                // Affiliate Unlocks
                string identifier = Mvx.IoCProvider.Resolve<ICoreService>().GetIdentifier();
                // Both requests below are fire-and-forget; each continuation awaits a task that
                // has already finished to get its result.
                IHttpClientService httpService = Mvx.IoCProvider.Resolve<IHttpClientService>();
                // This try only covers exceptions raised while the requests are being started; the
                // continuations run later, outside it.
                try {
                    // The flag is set only when the server answers true, so each start re-sends
                    // the identifier until that happens.
                    if (!appSettings.VerifiedUniqueID)
                        _ = httpService.VerifyUniqueID(identifier).ContinueWith(async (verfiedTask) => { if (await verfiedTask) appSettings.VerifiedUniqueID = true; });

                    // Every mapping entry whose key is at or below the count is granted, so with
                    // count 3 and keys 1 and 5 only the tier for key 1 applies.
                    _ = httpService.GetAffiliateCount(identifier)
                        .ContinueWith(async (affiCountTask) => {
                            int affiCount = await affiCountTask;
                            foreach (System.Collections.Generic.KeyValuePair<int, string[]> affiUnlocks in Metadata.AffiliateUnlockMapping) {
                                if (affiCount >= affiUnlocks.Key) {
                                    // Settings are saved and UnlocksChanged published only when
                                    // HashSet.Add reports a new entry, so unlocks already held
                                    // cause no write.
                                    System.Collections.Generic.HashSet<string> purchasedUnlocks = appSettings.PurchasedUnlocks;
                                    bool updateSettings = false;
                                    foreach (string affiUnlock in affiUnlocks.Value) {
                                        // This special entry is not stored as an unlock; it sets
                                        // RemoveAds and publishes the event on every start where
                                        // its tier is met.
                                        if (affiUnlock == "special:RemoveAds") {
                                            appSettings.RemoveAds = true;
                                            messenger.Publish(new AppEvent(this, AppEvent.OccuredEvent.RemoveAds));
                                        } else if (purchasedUnlocks.Add(affiUnlock)) updateSettings = true;
                                    }
                                    if (updateSettings) {
                                        appSettings.PurchasedUnlocks = purchasedUnlocks;
                                        _ = messenger.Publish(new AppEvent(this, AppEvent.OccuredEvent.UnlocksChanged));
                                    }
                                }
                            }
                        });
                } catch (Exception e) { Crashes.TrackError(e); }

                IThemeService themeService = Mvx.IoCProvider.Resolve<IThemeService>();
                // The theme is applied only at start; resume does not reapply it.
                themeService.ApplyTheme(appSettings.SelectedAppTheme, false);

                // The tutorial is navigated to on each Android start until
                // AndroidNavigationTutorialShown is set.
                if (Device.RuntimePlatform == "Android" && !appSettings.AndroidNavigationTutorialShown) {
                    _ = Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<AndroidNavigationTutorialViewModel>();
                }
            } catch (Exception e) {
                // Any failure in the steps above is reported to App Center Crashes instead of
                // stopping the app.
                Crashes.TrackError(e);
            } finally {
                ApplicationLoaded = true;
            }
        }

        protected override void OnSleep() {
            ApplicationLoaded = false;
            IMvxMessenger messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            _ = messenger.Publish(new AppStatus(this, AppStatus.StatusChange.Sleep));
        }

        /// <summary>
        /// Repeats the purchase and settings checks and the open-purchase acknowledgement of
        /// OnStart, but with no launch count, affiliate check, theme or try block.
        /// </summary>
        protected override void OnResume() {
            IAppSettings appSettings = Mvx.IoCProvider.Resolve<IAppSettings>();

            CheckAboUnlock(appSettings);
            CheckUnlocks(appSettings);
            ValidateSettings(appSettings);

            IMvxMessenger messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            _ = messenger.Publish(new AppStatus(this, AppStatus.StatusChange.Resume));
            ApplicationLoaded = true;

            if (Connectivity.NetworkAccess == NetworkAccess.Internet) {
                IInAppPurchaseService inAppPurchaseService = Mvx.IoCProvider.Resolve<IInAppPurchaseService>();
                inAppPurchaseService.AcknowledgeConsumeOpenPurchases();
            }
        }

        /// <summary>
        /// Resets the theme and the active mode to their defaults when the current values depend on
        /// unlocks the user no longer holds.
        /// </summary>
        private void ValidateSettings(IAppSettings appSettings) {
            System.Collections.Generic.HashSet<string> purchasedUnlocks = appSettings.PurchasedUnlocks;
            // With no unlocks at all, the theme goes back to default whenever the purchase mapping
            // holds any product other than the remove-ads one.
            if (!purchasedUnlocks.Any()
                && Metadata.InAppPurchaseUnlockMapping.Any(e => e.Key != "com.zalvavex.genshincompanion.removeads"))
                appSettings.SelectedAppTheme = (GenshinCompanion.Resources.Theme)appSettings.DefaultUserValues["SelectedAppTheme"];

            // Starts from the default locked modes and unlocks each one named after the first
            // colon of a "mode" unlock; split count 2 keeps later colons, so "mode:a:b" unlocks
            // "a:b".
            System.Collections.Generic.HashSet<string> lockedModeList = Metadata.GetDefaultLockedModes();
            foreach (string unlockedMode in purchasedUnlocks.Where(u => u.StartsWith("mode"))) {
                var targetMode = unlockedMode.Split(new char[] { ':' }, 2).Last();
                lockedModeList.RemoveWhere(m => m == targetMode);
            }
            // An active mode that is still locked falls back to the default stored under
            // "ActiveMode".
            if (lockedModeList.Contains(appSettings.ActiveMode))
                appSettings.ActiveMode = appSettings.DefaultUserValues["ActiveMode"].ToString();
        }

        /// <summary>
        /// Re-verifies, one at a time, only the stored records whose key is a subscription product,
        /// and only while IsAboUnlock is set.
        /// </summary>
        private static async void CheckAboUnlock(IAppSettings appSettings) {
            if (appSettings.IsAboUnlock && !CheckPurchases) {
                try {
                    // Set before the first await, so a call made while this pass is suspended
                    // skips its check.
                    CheckPurchases = true;

                    SafeDictionary<string, string> verifyData = appSettings.UnlockVerifyData;
                    foreach (var verifyPair in verifyData) {
                        if (Metadata.InAppPurchaseSubscriptionProductIdentifiers.Contains(verifyPair.Key)) {
                            JObject data = JObject.Parse(verifyPair.Value);
                            await VerifyPurchase(appSettings, verifyPair.Key, data, verifyData);
                        }
                    }
                } finally {
                    CheckPurchases = false;
                }
            }
        }
        /// <summary>
        /// Re-verifies the non-subscription records, only when RequiresNewPurchaseValidation is
        /// set, no subscription unlock is active and no other pass is running.
        /// </summary>
        private static async void CheckUnlocks(IAppSettings appSettings) {
            if (appSettings.RequiresNewPurchaseValidation && !appSettings.IsAboUnlock && !CheckPurchases) {
                try {
                    CheckPurchases = true;

                    SafeDictionary<string, string> verifyData = appSettings.UnlockVerifyData;
                    foreach (var verifyPair in verifyData) {
                        if (!Metadata.InAppPurchaseSubscriptionProductIdentifiers.Contains(verifyPair.Key)) {
                            JObject data = JObject.Parse(verifyPair.Value);
                            await VerifyPurchase(appSettings, verifyPair.Key, data, verifyData);
                        }
                    }
                } finally {
                    CheckPurchases = false;
                }
            }
        }
        /// <summary>
        /// Offline it returns with no change; an invalid result or an unexpected error deactivates
        /// the product; HTTP errors and timeouts only add to a failure counter.
        /// </summary>
        private static async Task VerifyPurchase(IAppSettings appSettings, string key, JObject data, SafeDictionary<string, string> verifyData) {
            try {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet) return;

                IInAppBillingVerifyPurchaseEx inAppBillingVerifyPurchase = Mvx.IoCProvider.Resolve<IInAppBillingVerifyPurchaseEx>();

                bool purchaseValid;
                // A record with bundleId uses the five-argument verify call; any missing field is
                // passed as an empty string.
                if (data.ContainsKey("bundleId")) {
                    purchaseValid = await inAppBillingVerifyPurchase.VerifyPurchase(
                        data["bundleId"].ToString(),
                        data.ContainsKey("signedData") ? data["signedData"].ToString() : string.Empty,
                        data.ContainsKey("signature") ? data["signature"].ToString() : string.Empty,
                        data.ContainsKey("productId") ? data["productId"].ToString() : string.Empty,
                        data.ContainsKey("transactionId") ? data["transactionId"].ToString() : string.Empty);
                } else {
                    purchaseValid = await inAppBillingVerifyPurchase.VerifyPurchase(
                        data.ContainsKey("signedData") ? data["signedData"].ToString() : string.Empty,
                        data.ContainsKey("signature") ? data["signature"].ToString() : string.Empty,
                        data.ContainsKey("productId") ? data["productId"].ToString() : string.Empty,
                        data.ContainsKey("transactionId") ? data["transactionId"].ToString() : string.Empty);
                }

                if (!purchaseValid) DeactivatePurchases(appSettings, key);
            } catch (System.Net.Http.HttpRequestException) {
                // Network errors and timeouts are not taken as proof of an invalid purchase, so
                // they are only counted.
                RecordFailedValidation();
            } catch (System.Threading.Tasks.TaskCanceledException) {
                RecordFailedValidation();
            } catch (Exception) {
                DeactivatePurchases(appSettings, key);
            }

            // Keeps the failure count as a string inside the stored JSON record, then writes the
            // whole record back to UnlockVerifyData.
            void RecordFailedValidation() {
                if (data.ContainsKey("failedValidations"))
                    data["failedValidations"] = (Convert.ToInt32(data["failedValidations"].ToString()) + 1).ToString();
                else
                    data.Add(new JProperty("failedValidations", 1.ToString()));

                verifyData[key] = data.ToString();
                appSettings.UnlockVerifyData = verifyData;

                // Deactivation happens when the count passes 5: a record at 5 becomes 6 on the
                // next failure and is deactivated.
                if (Convert.ToInt32(data["failedValidations"].ToString()) > 5) {
                    Analytics.TrackEvent("Abo validation failed", new System.Collections.Generic.Dictionary<string, string> { { "data", data.ToString() } });
                    DeactivatePurchases(appSettings, key);
                }
            }
        }
        /// <summary>
        /// Removes every unlock that the product grants, clears RemoveAds for its special entry and
        /// saves the unlock set once at the end.
        /// </summary>
        private static void DeactivatePurchases(IAppSettings appSettings, string productId) {
            System.Collections.Generic.HashSet<string> purchasedUnlocks = appSettings.PurchasedUnlocks;
            foreach (string purchasedUnlock in Metadata.InAppPurchaseUnlockMapping[productId]) {
                if (purchasedUnlock == "special:RemoveAds") appSettings.RemoveAds = false;
                else if (purchasedUnlocks.Contains(purchasedUnlock)) purchasedUnlocks.Remove(purchasedUnlock);
                // Cleared inside the loop, so IsAboUnlock changes only when the product maps to at
                // least one unlock.
                appSettings.IsAboUnlock = false;
            }
            appSettings.PurchasedUnlocks = purchasedUnlocks;
        }
    }
}
