/*
 * Drives the in-app purchase, tips-and-subscriptions and sponsor pages through the TestApp text
 * screen, then checks what the store and the settings hold afterwards. Each test boots a TestApp
 * with its own backend and opens a page from the menu through Open. Buttons and entry fields are
 * found by the number that starts their screen line, through Buy, Entry and NumberOf. Until
 * StoreStandIn.AnswerPaidForTests(true) is called, every purchase fails with the Unpaid text and
 * leaves unlocks, ad removal and verify data empty. Dispose resets StoreStandIn after each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Services;
using Newtonsoft.Json.Linq;
using Plugin.InAppBilling;
using Xamarin.Essentials.StandIn;
using Xunit;

namespace GenshinCompanion.Tests
{
    /// <summary>The purchase pages, tabs and sponsors; each test leaves the store unpaid and empty.</summary>
    public sealed class PurchaseTests : IDisposable
    {
        /// <summary>
        /// Product ids as the store reports them and as the verify data in the settings keys them.
        /// Buying UnlockAll gives the unlocks mode:master and theme plus ad removal, as the first
        /// test checks.
        /// </summary>
        private const string UnlockAll = "com.zalvavex.genshincompanion.unlockall";
        private const string RemoveAds = "com.zalvavex.genshincompanion.removeads";
        /// <summary>
        /// Matched as a substring of the screen or status text shown while the store answers
        /// unpaid.
        /// </summary>
        private const string Unpaid = "No payment can be made on this device";

        /// <summary>
        /// Resolved from Mvx.IoCProvider on every read rather than cached, so it follows whatever
        /// the container holds after a Restart.
        /// </summary>
        private static IAppSettings Settings => TestApp.Resolve<IAppSettings>();

        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so the reset runs
        /// after every test, whether it passed or failed.
        /// </summary>
        public void Dispose() => StoreStandIn.Reset();

        /// <summary>
        /// The first Buy runs while the store is unpaid and must change nothing. The same button,
        /// tapped after AnswerPaidForTests, grants the mapped unlocks and writes verify data.
        /// </summary>
        [Fact]
        public void BuyGrantsTheMappedUnlocksAndStoresVerifyDataOnlyWhenPaid()
        {
            using (var app = new TestApp())
            {
                Open(app, "In-app purchases");
                Assert.Contains("$9.99", app.Screen.Render());
                Assert.Contains(Unpaid, Buy(app, "Unlock everything"));
                Assert.Empty(Settings.PurchasedUnlocks);
                Assert.False(Settings.RemoveAds);
                Assert.Empty(Settings.UnlockVerifyData);

                StoreStandIn.AnswerPaidForTests(true);
                Assert.Contains("purchase was successful", Buy(app, "Unlock everything"));
                Assert.Equal(new[] { "mode:master", "theme" }, Settings.PurchasedUnlocks.OrderBy(u => u));
                Assert.True(Settings.RemoveAds);
                // Single fails unless the store owns exactly one purchase. Its OriginalJson,
                // Signature and Id must be copied unchanged into the JSON saved under the product
                // id.
                var owned = CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase).Result.Single();
                var data = JObject.Parse(Settings.UnlockVerifyData[UnlockAll]);
                Assert.Equal(owned.OriginalJson, (string)data["signedData"]);
                Assert.Equal(owned.Signature, (string)data["signature"]);
                Assert.Equal(UnlockAll, (string)data["productId"]);
                Assert.Equal(owned.Id, (string)data["transactionId"]);
                Assert.Contains("Already purchased", app.Screen.Render());

                // RemoveAds set by the purchase must also keep the ad row off a page opened
                // afterwards.
                Open(app, "Sponsors");
                Assert.DoesNotContain("Loading ads", app.Screen.Render());
            }
        }

        /// <summary>
        /// Here the purchase goes through the service while the sponsor page is already on screen,
        /// so the ad row has to disappear from a page that is already shown.
        /// </summary>
        [Fact]
        public void PaidAdRemovalHidesTheAdRowOfThePageShown()
        {
            using (var app = new TestApp())
            {
                Open(app, "Sponsors");
                Assert.Contains("Loading ads", app.Screen.Render());
                StoreStandIn.AnswerPaidForTests(true);
                var purchase = TestApp.Resolve<IInAppPurchaseService>().Purchase(RemoveAds);
                // Purchase returns a task, and Pump runs the phone until that task completes, so
                // the render below sees its outcome.
                app.Phone.Pump(() => purchase.IsCompleted);
                Assert.DoesNotContain("Loading ads", app.Screen.Render());
                Assert.True(Settings.RemoveAds);
            }
        }

        /// <summary>
        /// Restore is checked twice: first with nothing owned, then after a purchase placed
        /// directly with CrossInAppBilling. That purchase reaches only the store, so Restore alone
        /// must rebuild RemoveAds and the verify data.
        /// </summary>
        [Fact]
        public void RestoreFindsNothingUnpaidAndReactivatesWhatTheStoreOwns()
        {
            using (var app = new TestApp())
            {
                Open(app, "In-app purchases");
                Assert.Contains("No purchases to restore", app.Do("tap " + app.NumberOf("[Restore purchases]")));
                Assert.Empty(Settings.UnlockVerifyData);

                StoreStandIn.AnswerPaidForTests(true);
                CrossInAppBilling.Current.PurchaseAsync(RemoveAds, ItemType.InAppPurchase).Wait();
                Assert.Contains("restored", app.Do("tap " + app.NumberOf("[Restore purchases]")));
                Assert.True(Settings.RemoveAds);
                Assert.NotNull(Settings.UnlockVerifyData[RemoveAds]);
            }
        }

        /// <summary>
        /// The name and e-mail checks run before the store is called. After both refusals, no
        /// consumable purchase exists and no verify data is stored.
        /// </summary>
        [Fact]
        public void ListedTipIsCheckedBeforeTheStoreAndThenAppearsInTheSponsorList()
        {
            using (var app = new TestApp())
            {
                StoreStandIn.AnswerPaidForTests(true);
                Open(app, "Sponsors");
                Assert.Contains("No sponsors yet", app.Screen.Render());
                app.Do("tap 3");
                app.Do("tap " + app.NumberOf("List me as a sponsor"));
                Assert.Contains("enter a name", Buy(app, "Tiny tip"));
                app.Do("type " + Entry(app, 0) + " Alice");
                app.Do("type " + Entry(app, 1) + " alice-at-example");
                Assert.Contains("valid e-mail", Buy(app, "Tiny tip"));
                Assert.Empty(CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchaseConsumable).Result);
                Assert.Empty(Settings.UnlockVerifyData);

                app.Do("type " + Entry(app, 1) + " alice@example.org");
                Assert.Contains("purchase was successful", Buy(app, "Tiny tip"));
                // The successful tip reaches the backend, whose full sponsor list then carries its
                // value as 0.99.
                Assert.Contains("\"value\":0.99", app.Get("api/sponsors?scope=all"));

                Open(app, "Sponsors");
                var list = app.Screen.Render();
                Assert.Contains("Alice", list);
                Assert.Contains("$0.99", list);
                // Search filters the shown list. A term that matches no sponsor brings back the
                // empty-list text, and a lowercase prefix still finds the capitalised name.
                Assert.Contains("No sponsors yet", app.Do("type " + app.NumberOf("[search:") + " bob"));
                Assert.Contains("Alice", app.Do("type " + app.NumberOf("[search:") + " ali"));
            }
        }

        /// <summary>
        /// With the backend stopped, the sponsor download fails. The page reports the failure and
        /// still shows the empty-list text.
        /// </summary>
        [Fact]
        public void FailedSponsorDownloadIsReported()
        {
            using (var app = new TestApp())
            {
                app.StopBackend();
                Open(app, "Sponsors");
                var screen = app.Screen.Render();
                Assert.Contains("could not be downloaded", screen);
                Assert.Contains("No sponsors yet", screen);
            }
        }

        [Fact]
        public void TipsAndSubscriptionsTabsSellTipsAndListSubscriptions()
        {
            using (var app = new TestApp())
            {
                Open(app, "Tips and subscriptions");
                Assert.Contains("tabs: 1 Tips*  2 Subscriptions", app.Screen.Render());
                // A failed purchase leaves an alert that must be answered before the next tap. The
                // Restore on the subscription tab raises one too.
                Assert.Contains("!! Status: The purchase did not go through: " + Unpaid, Buy(app, "Glorious tip"));
                app.Do("answer OK");

                app.Do("tap 2");
                Assert.Contains("$24.99", app.Screen.Render());
                Assert.Contains("No purchases to restore", app.Do("tap " + app.NumberOf("[Restore purchases]")));
                app.Do("answer OK");
                // The handler is attached only around the tap and removed right away, so it
                // collects nothing from later actions.
                var handed = new List<string>();
                Action<string, string> hand = (kind, text) => handed.Add(text);
                DeviceState.Handed += hand;
                app.Do("tap " + app.NumberOf("[Manage subscriptions]"));
                DeviceState.Handed -= hand;
                // Manage subscriptions must hand the device the store's subscription-management
                // link.
                Assert.Contains(handed, h => h.StartsWith("https://play.google.com/store/account/subscriptions"));
            }
        }

        /// <summary>
        /// Clears, in order, what can cover the menu on a fresh boot: the navigation tutorial, then
        /// a pending alert. Each step is skipped when nothing is shown, so Open also works when the
        /// app is already past both.
        /// </summary>
        private static void Open(TestApp app, string menuTitle)
        {
            if (app.Screen.Render().Contains("Navigating the app")) app.Do("tap " + app.NumberOf("[OK]"));
            if (app.Phone.Alerts.Count > 0) app.Do("answer OK"); // the map, shown first, says that no map data is downloaded
            app.Do("menu");
            app.Do("tap " + app.NumberOf(menuTitle));
        }

        /// <summary>Taps the buy button of the product's row; answers the screen after it.</summary>
        private static string Buy(TestApp app, string product)
            => app.Do("tap " + app.Screen.Render().Split('\n').SkipWhile(l => !l.Contains(product)).First(l => l.Contains("[Buy]")).Trim().Split(' ')[0]);

        /// <summary>
        /// Returns the number of the index-th entry field, counted from zero in screen order.
        /// ElementAt throws if fewer entries are shown.
        /// </summary>
        private static string Entry(TestApp app, int index)
            => app.Screen.Render().Split('\n').Where(l => l.Contains("[entry:")).ElementAt(index).Trim().Split(' ')[0];
    }
}
