/*
 * Drives the app through a scripted phone, using text commands such as "menu", "tap N", "pick",
 * "toggle" and "answer", to test the information page and the pages it leads to: links, sharing,
 * settings, used software, data privacy, unlock removal on a pre-release version and settings
 * migration. Each test begins with Start, which dismisses the opening alert and opens the
 * information page from the menu. Hand-offs to the browser, clipboard and share sheet arrive
 * through the static DeviceState.Handed event. A handler attached in the constructor and detached
 * in Dispose records them in _handed, so each test sees only its own. Settings are read from the
 * running app's container, and the callback passed to Start can prepare them before startup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GenshinCompanion.Core.DependencyServices;
using GenshinCompanion.Core.Helpers;
using GenshinCompanion.Core.Model.Messages;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Pages;
using GenshinCompanion.Resources;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MvvmCross.Plugin.Messenger;
using Xamarin.Essentials.StandIn;
using Xamarin.Forms;
using Xunit;

namespace GenshinCompanion.Tests
{
    /// <summary>The information page and what it leads to: share, settings, used software, data privacy.</summary>
    public sealed class InformationTests : IDisposable
    {
        /// <summary>
        /// Hand-offs recorded as "kind: text" in the order they happen. The tests compare the whole
        /// list, so any extra hand-off fails them.
        /// </summary>
        private readonly List<string> _handed = new List<string>();

        /// <summary>
        /// xUnit creates a new instance for each test, so attaching here and detaching in Dispose
        /// ties the static event to one test's list.
        /// </summary>
        public InformationTests() => DeviceState.Handed += OnHanded;

        /// <summary>
        /// Without this, handlers of finished tests would stay on the static event and keep adding
        /// hand-offs to lists no longer checked.
        /// </summary>
        public void Dispose() => DeviceState.Handed -= OnHanded;

        /// <summary>
        /// Resolved on every access and never cached, so after a restart it reads from the app that
        /// is currently running.
        /// </summary>
        private static IAppSettings Settings => TestApp.Resolve<IAppSettings>();

        /// <summary>
        /// The front page is the last modal page if one is open, otherwise the current page of the
        /// NavigationPage inside the FlyoutPage's detail. The casts throw if the main page has a
        /// different shape.
        /// </summary>
        private static Page Top => Application.Current.MainPage.Navigation.ModalStack.LastOrDefault()
            ?? ((NavigationPage)((FlyoutPage)Application.Current.MainPage).Detail).CurrentPage;

        private void OnHanded(string kind, string text) => _handed.Add(kind + ": " + text);

        /// <summary>Starts the app, answers the no-map-data alert and opens the information page from the menu.</summary>
        private static TestApp Start(Action<TestApp> beforeStart = null)
        {
            // Marks the navigation tutorial as shown and then runs the caller's callback, so the
            // callback can still override that setting. Both run before the app starts, which is
            // what lets tests seed settings and files.
            var app = new TestApp(a => { Settings.AndroidNavigationTutorialShown = true; beforeStart?.Invoke(a); });
            app.Do("answer OK");
            app.Do("menu");
            // NumberOf returns the number that the rendered screen gives the line holding this
            // text, which is the argument "tap" expects.
            app.Do("tap " + app.NumberOf("Information"));
            return app;
        }

        /// <summary>Opens the information page from the menu, then the settings through its toolbar (its only item).</summary>
        private static void OpenSettings(TestApp app)
        {
            app.Do("menu");
            app.Do("tap " + app.NumberOf("Information"));
            // Relies on the toolbar item being numbered 1 on the rendered information page. An
            // item numbered before it would make this tap hit something else.
            app.Do("tap 1");
        }

        [Fact]
        public void InformationButtonsOpenLinksShareAndSettings()
        {
            using (var app = Start())
            {
                // Start has to leave the information page in front.
                Assert.IsType<InformationPage>(Top);
                // The page shows the version string, which the pre-release test restores to this
                // value after it runs.
                Assert.Contains("1.0.0", app.Screen.Render());
                // With a release version string, no button to remove unlocks is offered.
                Assert.DoesNotContain("Remove IAP unlocks", app.Screen.Render());

                app.Do("tap " + app.NumberOf("[Help translate the app]"));
                app.Do("tap " + app.NumberOf("[More from the developer]"));
                // Both link buttons hand their address to the browser in tap order, and nothing
                // else is handed off.
                Assert.Equal(new[] { "browser: " + Metadata.TranslationProjectUrl, "browser: " + Metadata.MoreFromDeveloperUrl }, _handed);

                app.Do("tap " + app.NumberOf("[Extend the app]"));
                // The extend button opens the purchase page. The test then returns to the
                // information page through the menu.
                Assert.IsType<InAppPurchasingPage>(Top);
                app.Do("menu");
                app.Do("tap " + app.NumberOf("Information"));

                app.Do("tap " + app.NumberOf("[Share the app]"));
                // Share opens its own page, and "back" leaves it before the settings are opened.
                Assert.IsType<ShareAppPage>(Top);
                app.Do("back");

                OpenSettings(app);
                Assert.IsType<SettingsPage>(Top);
                app.Do("back");
                // Back from settings returns to the information page, which shows settings sit
                // above it in the stack.
                Assert.IsType<InformationPage>(Top);
            }
        }

        [Fact]
        public void BetaBuildRemovesEveryUnlockAndTellsSo()
        {
            // The version string is static device state. It is set before start and restored in
            // finally; otherwise every later test would run as a pre-release build.
            DeviceState.VersionString = "2.0.0-beta1";
            try
            {
                var events = new List<AppEvent.OccuredEvent>();
                MvxSubscriptionToken token = null;
                using (var app = Start(_ =>
                {
                    // Sets every unlock-related setting before startup, so the removal has
                    // something to clear in each of them.
                    Settings.PurchasedUnlocks = new HashSet<string> { "theme" };
                    Settings.RemoveAds = true;
                    Settings.IsAboUnlock = true;
                    Settings.UnlockVerifyData = new SafeDictionary<string, string> { ["product"] = "{}" };
                    // Subscribes before the app starts, so every event raised by the removal is
                    // captured.
                    token = TestApp.Resolve<IMvxMessenger>().Subscribe<AppEvent>(e => events.Add(e.Event));
                }))
                {
                    // This button appears because of the pre-release version string set above.
                    app.Do("tap " + app.NumberOf("[Remove IAP unlocks]"));
                    Assert.Empty(Settings.PurchasedUnlocks);
                    Assert.False(Settings.RemoveAds || Settings.IsAboUnlock);
                    Assert.Empty(Settings.UnlockVerifyData);
                    // Exactly two events, with unlocks changed before ads removed. The comparison
                    // is ordered.
                    Assert.Equal(new[] { AppEvent.OccuredEvent.UnlocksChanged, AppEvent.OccuredEvent.RemoveAds }, events);
                    // Ends the messenger subscription so the handler no longer adds to the list.
                    token.Dispose();
                }
            }
            finally
            {
                // Puts back the version string that the other tests expect.
                DeviceState.VersionString = "1.0.0";
            }
        }

        [Fact]
        public void MigrationTakesOverTheOlderChoicesButNoUnlocksAndAsksForARestart()
        {
            using (var app = Start(a =>
            {
                // Writes an older settings export into the data folder's migrations directory
                // before startup. The information page lists it by its Title.
                Directory.CreateDirectory(Path.Combine(a.DataFolder, "migrations"));
                // PurchasedUnlocks is stored as a JSON string inside the JSON. ServerAddress
                // differs from the test backend, so the assertions can tell whether it was carried
                // over.
                File.WriteAllText(Path.Combine(a.DataFolder, "migrations", "old.json"),
                    "{\"Title\": \"Version 1\", \"Settings\": {\"MapInteraction\": \"DoubleTap\", \"ShowAddUserMarker\": false,"
                    + " \"PurchasedUnlocks\": \"[\\\"theme\\\"]\", \"ServerAddress\": \"http://example.org/\"}}");
            }))
            {
                // Tapping the listed export applies it and asks for a restart.
                app.Do("tap " + app.NumberOf("[Version 1]"));
                Assert.Contains("Restart required", app.Screen.Render());
                // Plain choices are carried over.
                Assert.Equal(MapInteraction.DoubleTap, Settings.MapInteraction);
                Assert.False(Settings.ShowAddUserMarker);
                // The unlock list and server address from the export are not taken over: unlocks
                // stay empty and the address stays the test backend's.
                Assert.Empty(Settings.PurchasedUnlocks);
                Assert.Equal(app.ServerAddress, Settings.ServerAddress);
            }
        }

        [Fact]
        public void ThemeIsRefusedWithoutAnUnlockRecoloursAtOnceSurvivesARestartWhileUnlockedAndIsResetWithout()
        {
            using (var app = Start())
            {
                OpenSettings(app);
                // Picking Dark without the theme unlock is refused with an alert. After OK the
                // picker shows Default again.
                app.Do("pick " + app.NumberOf("Default, Dark, Light") + " Dark");
                Assert.Contains("[picker : Default |", app.Do("answer OK"));
                Assert.Equal(Theme.Default, Settings.SelectedAppTheme);
                // The resource dictionary still holds the text colour in use under Theme.Default,
                // so nothing was recoloured.
                Assert.Equal(Color.FromHex("#ECE5D8"), Application.Current.Resources["DefaultTextColor"]);

                // The unlock is granted directly in settings. The same pick then recolours at
                // once, without a restart.
                Settings.PurchasedUnlocks = new HashSet<string> { "theme" };
                app.Do("pick " + app.NumberOf("Default, Dark, Light") + " Dark");
                Assert.Equal(Color.FromHex("#E0E0E0"), Application.Current.Resources["DefaultTextColor"]);

                // Three more settings changed in the same session, each checked in stored settings
                // below.
                app.Do("pick " + app.NumberOf("Single tap, Double tap") + " Long tap");
                app.Do("pick " + app.NumberOf("Hidden, Left") + " Left, buttons");
                app.Do("toggle " + app.NumberOf("add-user-marker button"));
                Assert.Equal(MapInteraction.LongTap, Settings.MapInteraction);
                Assert.Equal(MapLevelSelector.LeftButtons, Settings.MapLevelSelector);
                Assert.False(Settings.ShowAddUserMarker);

                // After a restart with the unlock still stored, the Dark colour is applied at
                // startup.
                app.Restart();
                Assert.Equal(Color.FromHex("#E0E0E0"), Application.Current.Resources["DefaultTextColor"]);

                // Clearing the unlock before startup makes the app reset the stored theme to
                // Default and use the default colour.
                app.Restart(_ => Settings.PurchasedUnlocks = new HashSet<string>());
                Assert.Equal(Theme.Default, Settings.SelectedAppTheme);
                Assert.Equal(Color.FromHex("#ECE5D8"), Application.Current.Resources["DefaultTextColor"]);
            }
        }

        [Fact]
        public void UsedSoftwareRowsOpenTheirAddresses()
        {
            using (var app = Start())
            {
                OpenSettings(app);
                // Used software is reached from the settings page.
                app.Do("tap " + app.NumberOf("Used software"));
                Assert.IsType<UsedSoftwarePage>(Top);
                app.Do("tap " + app.NumberOf("MvvmCross (7.1.2) — MVVM framework"));
                app.Do("tap " + app.NumberOf("Notepad++"));
                // Each row hands its project address to the browser, in tap order.
                Assert.Equal(new[] { "browser: https://www.mvvmcross.com/", "browser: https://notepad-plus-plus.org/" }, _handed);
            }
        }

        [Fact]
        public void ShareLinkIsCopiedSharedAndItsVisitRaisesTheAffiliateCount()
        {
            using (var app = Start())
            {
                // The share link is the backend address plus "share/" plus this device's
                // identifier, and the share page shows it in an entry.
                var id = TestApp.Resolve<ICoreService>().GetIdentifier();
                var url = app.ServerAddress + "share/" + id;
                app.Do("tap " + app.NumberOf("[Share the app]"));
                Assert.Contains("[entry: " + url, app.Screen.Render());

                app.Do("tap " + app.NumberOf("[Copy link]"));
                // Copying confirms with an alert, which must be answered before the share button
                // can be tapped.
                app.Do("answer OK");
                app.Do("tap " + app.NumberOf("[Share]"));
                // Copy hands the bare link to the clipboard. Share hands off a title and a message
                // joined by a newline.
                Assert.Equal(new[] { "clipboard: " + url, "share: Share the app with\nHave a look at this app: " + url }, _handed);

                // Substring removes the server address, so this requests "share/<id>". One visit
                // raises the affiliate count for this identifier to 1.
                app.Get(url.Substring(app.ServerAddress.Length));
                Assert.Contains("\"count\":1", app.Get("api/affiliate/" + id));

                app.Do("tap " + app.NumberOf("[Close]"));
                // Close returns to the information page.
                Assert.IsType<InformationPage>(Top);
            }
        }

        [Fact]
        public void DataPrivacyChoicesAreSavedSwitchTrackingAndSurviveARestart()
        {
            using (var app = Start())
            {
                OpenSettings(app);
                app.Do("tap " + app.NumberOf("Data privacy settings"));
                // Each switch sits on the line after its label, hence the +1. Both start on, and
                // toggling turns them off.
                app.Do("toggle " + (int.Parse(app.NumberOf("Allow usage analytics")) + 1));
                app.Do("toggle " + (int.Parse(app.NumberOf("Allow crash reports")) + 1));
                app.Do("tap " + app.NumberOf("[Save]"));
                Assert.IsType<SettingsPage>(Top);
                // Saving returns to settings and switches both tracking services off at once.
                Assert.False(Analytics.IsEnabledAsync().Result || Crashes.IsEnabledAsync().Result);

                // The tracking service forgets its state on a restart.
                Analytics.SetEnabledAsync(true);
                // At startup the saved choice switches analytics off again, even though it was
                // switched on just before.
                app.Restart();
                Assert.False(Analytics.IsEnabledAsync().Result);
                OpenSettings(app);
                var screen = app.Do("tap " + app.NumberOf("Data privacy settings"));
                // For a line rendered as a number followed by "[switch: off]", splitting on spaces
                // gives the state as the third word, "off]", and trimming gives "off". The two
                // saved offs appear between two switches that stay on.
                Assert.Equal(new[] { "on", "off", "off", "on" }, screen.Split('\n').Where(l => l.Contains("[switch: ")).Select(l => l.Split(' ')[2].TrimEnd(']')));
            }
        }
    }
}
