/*
 * Checks what a cold start does: theme colours, the flyout root, the navigation tutorial, the
 * start counter, sleep and resume messages, share-link unlocks, validation of stored purchases and
 * the fallback from a locked mode. Each test boots a TestApp, then uses Restart with a setup
 * action to seed settings or Preferences before the next cold start on the same data folder.
 * StorePurchase writes the unlocks and verify data that a paid purchase leaves, so the validation
 * tests start from an owned product without going through the store. Pump then runs the phone
 * until the validation outcome appears in the settings.
 */
using System.Collections.Generic;
using System.Linq;
using GenshinCompanion.Core.Helpers;
using GenshinCompanion.Core.Model.Messages;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Pages;
using GenshinCompanion.Core.DependencyServices;
using MvvmCross.Plugin.Messenger;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace GenshinCompanion.Tests
{
    public class StartupTests
    {
        /// <summary>
        /// The one-time product and the subscription checked on start. Both must be keys of the
        /// unlock mapping that StorePurchase reads.
        /// </summary>
        private const string OneTimeProduct = "com.zalvavex.genshincompanion.unlockall";
        private const string Subscription = "com.zalvavex.genshincompanion.unlockabo";

        private static IAppSettings Settings => TestApp.Resolve<IAppSettings>();

        [Fact]
        public void StartShowsThemeColoursMenuAndTutorialUntilClosed()
        {
            using (var app = new TestApp())
            {
                Assert.Equal(Color.FromHex("#ECE5D8"), Application.Current.Resources["DefaultTextColor"]);
                var root = Assert.IsType<GenshinCompanion.Core.Pages.MasterDetailPage>(Application.Current.MainPage);
                Assert.IsType<MasterMenuPage>(root.Flyout);
                Assert.Contains("Navigating the app", app.Screen.Render());

                app.Restart();
                // The tutorial was never closed in the first boot, so a restart on the same data
                // folder puts it on top of the modal stack again.
                Assert.IsType<AndroidNavigationTutorialPage>(Application.Current.MainPage.Navigation.ModalStack.Last());
                // The no-map-data alert answered first still leads to the map download, under the tutorial.
                app.Do("answer OK");
                Assert.Contains("== Map download ==", app.Do("tap " + app.NumberOf("[OK]")));
                Assert.Empty(Application.Current.MainPage.Navigation.ModalStack);

                app.Restart();
                // Closing the tutorial is remembered, so the third boot opens no modal page at
                // all.
                Assert.Empty(Application.Current.MainPage.Navigation.ModalStack);
            }
        }

        /// <summary>
        /// Sleep and resume are not cold starts, so only Restart raises the counter, from 1 to 2.
        /// </summary>
        [Fact]
        public void StartCounterCountsColdStartsOnly()
        {
            using (var app = new TestApp())
            {
                Assert.Equal(1, Settings.AppStartCounter);
                app.Do("sleep");
                app.Do("resume");
                Assert.Equal(1, Settings.AppStartCounter);
                app.Restart();
                Assert.Equal(2, Settings.AppStartCounter);
            }
        }

        [Fact]
        public void SleepAndResumePublishTheirStatus()
        {
            using (var app = new TestApp())
            {
                var seen = new List<AppStatus.StatusChange>();
                // MvvmCross keeps a subscription only while its token is referenced. Disposing the
                // token at the end unsubscribes the handler.
                var token = TestApp.Resolve<IMvxMessenger>().Subscribe<AppStatus>(m => seen.Add(m.Status));
                app.Do("sleep");
                app.Do("resume");
                Assert.Equal(new[] { AppStatus.StatusChange.Sleep, AppStatus.StatusChange.Resume }, seen);
                token.Dispose();
            }
        }

        /// <summary>
        /// Three visits to this install's share link are recorded by the backend. On the next start
        /// the app grants mode:master and theme, but not ad removal, and publishes UnlocksChanged.
        /// </summary>
        [Fact]
        public void ShareLinkVisitsGrantAffiliateUnlocksUpToTheirThresholdOnce()
        {
            using (var app = new TestApp())
            {
                var id = TestApp.Resolve<ICoreService>().GetIdentifier();
                for (var i = 0; i < 3; i++) app.Get("share/" + id);

                var changes = 0;
                MvxSubscriptionToken token = null;
                // Subscribing inside the setup action makes the handler exist before the boot's
                // unlock check can publish.
                app.Restart(_ => token = TestApp.Resolve<IMvxMessenger>().Subscribe<AppEvent>(e => { if (e.Event == AppEvent.OccuredEvent.UnlocksChanged) changes++; }));
                app.Phone.Pump(() => Settings.PurchasedUnlocks.Count == 2);
                Assert.Equal(new[] { "mode:master", "theme" }, Settings.PurchasedUnlocks.OrderBy(u => u));
                Assert.True(changes > 0);
                Assert.False(Settings.RemoveAds);

                changes = 0;
                // A second cold start must not grant again: no UnlocksChanged arrives and the
                // count stays at 2.
                app.Restart(_ => token = TestApp.Resolve<IMvxMessenger>().Subscribe<AppEvent>(e => { if (e.Event == AppEvent.OccuredEvent.UnlocksChanged) changes++; }));
                Assert.Equal(0, changes);
                Assert.Equal(2, Settings.PurchasedUnlocks.Count);
                token.Dispose();
            }
        }

        /// <summary>
        /// A last validation eight days ago makes the check due. The backend refuses this verify
        /// data, so both unlocks and ad removal are removed, and a later start does not bring them
        /// back.
        /// </summary>
        [Fact]
        public void RefusedOneTimePurchaseDueForValidationIsRevokedForGood()
        {
            using (var app = new TestApp())
            {
                app.Restart(_ =>
                {
                    StorePurchase(OneTimeProduct);
                    // Written before the boot, so the validation on start reads it as the time of
                    // its last run.
                    Preferences.Set("LastPurchaseValidation", System.DateTime.UtcNow.AddDays(-8));
                });
                app.Phone.Pump(() => Settings.PurchasedUnlocks.Count == 0);
                Assert.False(Settings.RemoveAds);

                app.Restart();
                Assert.Empty(Settings.PurchasedUnlocks);
            }
        }

        /// <summary>
        /// With only one day since the last validation, the check is not due. The stored unlocks
        /// and ad removal are read right after the start, with no Pump.
        /// </summary>
        [Fact]
        public void OneTimePurchaseNotDueIsNotAsked()
        {
            using (var app = new TestApp())
            {
                app.Restart(_ =>
                {
                    StorePurchase(OneTimeProduct);
                    Preferences.Set("LastPurchaseValidation", System.DateTime.UtcNow.AddDays(-1));
                });
                Assert.Equal(2, Settings.PurchasedUnlocks.Count);
                Assert.True(Settings.RemoveAds);
            }
        }

        /// <summary>
        /// No validation date is set here, yet the flagged subscription is checked on start. A
        /// refusal clears the flag, the unlocks and ad removal.
        /// </summary>
        [Fact]
        public void RefusedSubscriptionIsRevoked()
        {
            using (var app = new TestApp())
            {
                app.Restart(_ => { StorePurchase(Subscription); Settings.IsAboUnlock = true; });
                app.Phone.Pump(() => !Settings.IsAboUnlock);
                Assert.Empty(Settings.PurchasedUnlocks);
                Assert.False(Settings.RemoveAds);
            }
        }

        /// <summary>
        /// With the server unreachable, each start adds one to failedValidations in the verify data
        /// and keeps the unlock. The count is matched as a quoted string, with a space after the
        /// colon.
        /// </summary>
        [Fact]
        public void UnreachableServerCountsFailuresAndTheSixthRevokes()
        {
            using (var app = new TestApp())
            {
                app.StopBackend();
                app.Restart(_ => { StorePurchase(Subscription); Settings.IsAboUnlock = true; });
                // Start n waits for count n and then restarts, so the fifth loop's Restart is the
                // sixth start, the one that revokes.
                for (var start = 1; start <= 5; start++)
                {
                    var count = start.ToString();
                    app.Phone.Pump(() => Settings.UnlockVerifyData[Subscription].Contains("\"failedValidations\": \"" + count + "\""));
                    Assert.True(Settings.IsAboUnlock);
                    app.Restart();
                }
                app.Phone.Pump(() => !Settings.IsAboUnlock);
                Assert.Empty(Settings.PurchasedUnlocks);
            }
        }

        /// <summary>
        /// Being offline is kept apart from a failing server: the unlock stays and no
        /// failedValidations field is written.
        /// </summary>
        [Fact]
        public void OfflineValidationCountsNoFailure()
        {
            using (var app = new TestApp())
            {
                app.Do("offline");
                app.Restart(_ => { StorePurchase(Subscription); Settings.IsAboUnlock = true; });
                Assert.True(Settings.IsAboUnlock);
                Assert.DoesNotContain("failedValidations", Settings.UnlockVerifyData[Subscription]);
                app.Do("online");
            }
        }

        /// <summary>
        /// A master ActiveMode without its unlock falls back to standard on start. With mode:master
        /// among the unlocks, it is kept.
        /// </summary>
        [Fact]
        public void LockedActiveModeFallsBackToTheDefault()
        {
            using (var app = new TestApp())
            {
                app.Restart(_ => Settings.ActiveMode = "master");
                Assert.Equal("standard", Settings.ActiveMode);

                app.Restart(_ => { Settings.PurchasedUnlocks = new HashSet<string> { "mode:master" }; Settings.ActiveMode = "master"; });
                Assert.Equal("master", Settings.ActiveMode);
            }
        }

        /// <summary>Puts a purchase's unlocks and verify data into the settings, as a paid purchase leaves them.</summary>
        private static void StorePurchase(string productId)
        {
            // The current set is read, extended and then assigned back, so the setter receives the
            // change.
            var unlocks = Settings.PurchasedUnlocks;
            foreach (var unlock in GenshinCompanion.Resources.Metadata.InAppPurchaseUnlockMapping[productId])
            {
                // The mapping marks ad removal as special:RemoveAds, which sets its own flag
                // instead of entering the unlock set.
                if (unlock == "special:RemoveAds") Settings.RemoveAds = true;
                else unlocks.Add(unlock);
            }
            Settings.PurchasedUnlocks = unlocks;
            // Carries the same four fields the purchase test reads back from a real purchase,
            // keyed by the product id.
            var verifyData = new SafeDictionary<string, string>
            {
                [productId] = "{\"signedData\": \"data\", \"signature\": \"sig\", \"productId\": \"" + productId + "\", \"transactionId\": \"GPA.1\"}"
            };
            Settings.UnlockVerifyData = verifyData;
        }
    }
}
