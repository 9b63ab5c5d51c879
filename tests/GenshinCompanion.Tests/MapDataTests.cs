/*
 * Tests map data download and import, statistics, mode save sync and cross-platform save sync. It
 * drives TestApp and also calls resolved services directly. File fetches a map data option as JSON
 * from the test backend's api/mapdata endpoint and deserialises it, so tests can import data
 * through IMapDataService without the download page. Menu navigates through the side menu, and
 * Open navigates straight to a view model and pumps the phone until the page renders. TapForAlert
 * keeps pumping until an alert shows, because downloads and uploads complete later. Progress is
 * written per mode through ISaveDataService and read back after each step.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Repositories;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Core.ViewModels;
using Host;
using MvvmCross.Navigation;
using Newtonsoft.Json;
using Xunit;

namespace GenshinCompanion.Tests
{
    public class MapDataTests
    {
        /// <summary>
        /// Both properties are resolved on each access, so they follow the app that is currently
        /// running, including one booted anew.
        /// </summary>
        private static IAppSettings Settings => TestApp.Resolve<IAppSettings>();
        private static ISaveDataService SaveData => TestApp.Resolve<ISaveDataService>();

        private static TestApp Start()
        {
            // The callback runs before startup, so the navigation tutorial counts as already
            // shown.
            var app = new TestApp(_ => Settings.AndroidNavigationTutorialShown = true);
            app.Do("answer OK"); // the map, shown first, says that no map data is downloaded
            return app;
        }

        /// <summary>
        /// Option names are the backend's, such as "overworld" and "underground".
        /// </summary>
        private static MapData File(TestApp app, string option) => JsonConvert.DeserializeObject<MapData>(app.Get("api/mapdata/" + option));

        private static string Open<TViewModel>(TestApp app) where TViewModel : MvvmCross.ViewModels.IMvxViewModel
        {
            // The returned task is discarded. The pump below processes the navigation before the
            // screen is rendered.
            _ = TestApp.Resolve<IMvxNavigationService>().Navigate<TViewModel>();
            app.Phone.Pump();
            return app.Screen.Render();
        }

        /// <summary>
        /// Returns the screen as rendered after the tap, so callers can assert on the opened page.
        /// </summary>
        private static string Menu(TestApp app, string title)
        {
            app.Do("menu");
            return app.Do("tap " + app.NumberOf(title));
        }

        /// <summary>Taps the button and waits for the alert it opens.</summary>
        private static string TapForAlert(TestApp app, string button)
        {
            app.Do("tap " + app.NumberOf("[" + button + "]"));
            // Pumps with a condition: processing continues until at least one alert is showing,
            // because the button's work finishes after the tap.
            app.Phone.Pump(() => app.Phone.Alerts.Count > 0);
            return app.Screen.Render();
        }

        /// <summary>
        /// Unlike app.NumberOf, this picks the index-th matching line, counting from zero, for
        /// screens where several lines hold the same text. The number is the first word of the
        /// trimmed line.
        /// </summary>
        private static string NumberOf(TestApp app, string text, int index) => app.Screen.Render().Split('\n').Where(l => l.Contains(text)).ElementAt(index).Trim().Split(' ')[0];

        [Fact]
        public void MapDownloadListsTheOptionsImportsTheChosenOnesAndWarnsOnCellular()
        {
            using (var app = Start())
            {
                // The download page lists both options. The cellular warning appears only after
                // the phone switches to a cellular connection.
                var screen = Menu(app, "Map download");
                Assert.Contains("Overworld", screen);
                Assert.Contains("Underground", screen);
                Assert.DoesNotContain("mobile connection", screen);
                Assert.Contains("mobile connection", app.Do("cellular"));
                // Going offline disables Download. The test then goes back online before
                // downloading.
                Assert.Contains("[Download] (disabled)", app.Do("offline"));
                app.Do("online");

                // The two downloads differ only by a tap on Underground before each. The entry
                // count goes from 8 to 17, so the options chosen decide what is imported.
                app.Do("tap " + app.NumberOf("Underground"));
                Assert.Contains("The map data was downloaded.", TapForAlert(app, "Download"));
                app.Do("answer OK");
                Assert.Equal(8, TestApp.Resolve<IMapEntryDatabaseRepository>().GetAll().Count);

                app.Do("tap " + app.NumberOf("Underground"));
                TapForAlert(app, "Download");
                app.Do("answer OK");
                Assert.Equal(17, TestApp.Resolve<IMapEntryDatabaseRepository>().GetAll().Count);

                // With the backend stopped, the download reports a failure and the 17 entries
                // already imported remain.
                app.StopBackend();
                Assert.Contains("could not be downloaded", TapForAlert(app, "Download"));
                Assert.Equal(17, TestApp.Resolve<IMapEntryDatabaseRepository>().GetAll().Count);
            }
        }

        [Fact]
        public void StatisticsShowNothingDoneThenTheActiveModesFigures()
        {
            using (var app = Start())
            {
                // Imports overworld straight through the service, without the download page.
                TestApp.Resolve<IMapDataService>().Import(new[] { File(app, "overworld") });
                var screen = Menu(app, "Statistics");
                // Nothing is done yet, so every figure is zero.
                Assert.Contains("Items - 0.00%", screen);
                Assert.Contains("Anemoculus - 0 / 2 - 0.00%", screen);

                // With entries 4 and 1 done, Anemoculus is at 1 of 2 (50.00%), Teleport Waypoint
                // at 1 of 2, and Locations overall at 33.33%.
                SaveData.SetDone(4, true);
                SaveData.SetDone(1, true);
                screen = Menu(app, "Statistics");
                Assert.Contains("Anemoculus - 1 / 2 - 50.00%", screen);
                Assert.Contains("Locations - 33.33%", screen);
                Assert.Contains("Teleport Waypoint - 1 / 2 - 50.00%", screen);

                // Progress belongs to a mode. The master mode has no done entries, so the figures
                // fall back to 0.00%.
                Settings.ActiveMode = "master";
                Assert.Contains("Locations - 0.00%", Menu(app, "Statistics"));
            }
        }

        [Fact]
        public void ModeSaveSyncCopiesSwapsAndMovesAfterConfirmation()
        {
            using (var app = Start())
            {
                TestApp.Resolve<IMapDataService>().Import(new[] { File(app, "overworld") });
                // Entry 4 is done in the active mode, standard, before the sync page opens.
                SaveData.SetDone(4, true);
                Open<ModeSaveSyncViewModel>(app);
                // Uses the second picker on the page (index 1) to choose Master as the other mode.
                app.Do("pick " + NumberOf(app, "[picker", 1) + " Master");

                // Every action asks "Are you sure?" first. The action then runs only on Yes.
                void Run(string button, string answer)
                {
                    Assert.Contains("Are you sure?", TapForAlert(app, button));
                    app.Do("answer " + answer);
                }
                // Returns a mode's done entries, sorted. A mode with no save yet gives an empty
                // array.
                int[] Done(string mode) => SaveData.GetAll().TryGetValue(mode, out var data) ? data.DoneEntries.OrderBy(i => i).ToArray() : new int[0];

                // Answering No copies nothing. Yes copies standard's [4] into master.
                Run("Copy", "No");
                Assert.Empty(Done("master"));
                Run("Copy", "Yes");
                Assert.Equal(new[] { 4 }, Done("master"));

                // Entry 5 is done in standard before the swap. Afterwards standard holds master's
                // [4] and master holds [4, 5].
                SaveData.SetDone(5, true);
                Run("Swap", "Yes");
                Assert.Equal(new[] { 4 }, Done("standard"));
                Assert.Equal(new[] { 4, 5 }, Done("master"));

                // Move puts standard's [4] into master in place of [4, 5] and leaves standard
                // empty.
                Run("Move", "Yes");
                Assert.Empty(Done("standard"));
                Assert.Equal(new[] { 4 }, Done("master"));
            }
        }

        [Fact]
        public void SettingsRefuseALockedActiveModeAndOpenBothSyncPages()
        {
            using (var app = Start())
            {
                TestApp.Resolve<IMapDataService>().Import(new[] { File(app, "overworld") });
                Menu(app, "Information");
                // Toolbar item 1 of the information page opens settings.
                app.Do("tap 1");
                // The master mode is locked. The pick raises an alert, and after OK the picker and
                // the active mode are back at standard.
                app.Do("pick " + app.NumberOf("Standard, Master") + " Master");
                app.Phone.Pump(() => app.Phone.Alerts.Count > 0);
                Assert.Contains("[picker : Standard |", app.Do("answer OK"));
                Assert.Equal("standard", Settings.ActiveMode);

                // With the "mode:master" unlock, the same pick is accepted.
                Settings.PurchasedUnlocks = new System.Collections.Generic.HashSet<string> { "mode:master" };
                app.Do("pick " + app.NumberOf("Standard, Master") + " Master");
                Assert.Equal("master", Settings.ActiveMode);

                // Both sync pages open from settings, and Close returns from the first.
                Assert.Contains("== Mode save sync ==", app.Do("tap " + app.NumberOf("Mode save sync")));
                app.Do("tap " + app.NumberOf("[Close]"));
                Assert.Contains("== Cross-platform sync ==", app.Do("tap " + app.NumberOf("Cross-platform sync")));
            }
        }

        [Fact]
        public void UploadedSaveDataRestoresIntoAFreshInstall()
        {
            // A separate, uniquely named temporary data folder for the second install. It is
            // deleted in finally.
            var fresh = Path.Combine(Path.GetTempPath(), "app-test-" + Guid.NewGuid().ToString("N"));
            using (var app = Start())
            {
                try
                {
                    SaveData.SetDone(4, true);
                    Open<CrossPlatformSyncViewModel>(app);
                    // The upload alert names the sync ID, and the regex captures the word after
                    // "sync ID is".
                    var id = Regex.Match(TapForAlert(app, "Upload"), "sync ID is (\\w+)").Groups[1].Value;
                    Assert.NotEmpty(id);

                    // Boots a second install on the fresh folder against the same backend. Its
                    // save data starts empty, which shows Resolve now serves the new install.
                    Phone.Boot(fresh, app.ServerAddress, () => Settings.AndroidNavigationTutorialShown = true);
                    Assert.Empty(SaveData.GetAll());
                    Open<CrossPlatformSyncViewModel>(app);
                    // "type N text" enters the ID into the numbered entry.
                    app.Do("type " + app.NumberOf("[entry:") + " " + id);
                    Assert.Contains("Your progress was restored.", TapForAlert(app, "Download"));
                    Assert.Equal(new[] { 4 }, SaveData.GetActive().DoneEntries);
                }
                finally
                {
                    // Disposes the app's phone before its data folder is removed.
                    app.Phone.Dispose();
                    if (Directory.Exists(fresh)) Directory.Delete(fresh, true);
                }
            }
        }

        [Fact]
        public void DownloadNeedsAnIdAndReportsAnUnknownOne()
        {
            using (var app = Start())
            {
                SaveData.SetDone(4, true);
                // Download stays disabled until an ID is typed.
                Assert.Contains("[Download] (disabled)", Open<CrossPlatformSyncViewModel>(app));
                app.Do("type " + app.NumberOf("[entry:") + " nosuchid");
                // An unknown ID is reported with an alert, and the local progress is left as it
                // was.
                Assert.Contains("No progress is stored under this sync ID.", TapForAlert(app, "Download"));
                Assert.Equal(new[] { 4 }, SaveData.GetActive().DoneEntries);
            }
        }

        [Fact]
        public void ImportMergesTheFilesAndAFailedImportKeepsThePreviousData()
        {
            using (var app = Start())
            {
                var service = TestApp.Resolve<IMapDataService>();
                // Importing both files together merges them: 13 entry types and both modes, in
                // this order.
                service.Import(new[] { File(app, "overworld"), File(app, "underground") });
                Assert.Equal(13, TestApp.Resolve<IMapEntryTypeDatabaseRepository>().GetAll().Count);
                Assert.Equal(new[] { "standard", "master" }, TestApp.Resolve<IModeDatabaseRepository>().GetAll().Select(m => m.Id));

                // Re-importing overworld alone replaces the merged data. An underground file with
                // one entry lacking NameKey then makes the import throw.
                service.Import(new[] { File(app, "overworld") });
                var broken = File(app, "underground");
                broken.Entries[1].NameKey = null;
                Assert.ThrowsAny<Exception>(() => service.Import(new[] { broken }));

                // After the failed import, every table still holds overworld's data alone, with
                // entries numbered 1 through 8.
                Assert.Equal(6, TestApp.Resolve<IMapEntryTypeDatabaseRepository>().GetAll().Count);
                Assert.Equal(Enumerable.Range(1, 8), TestApp.Resolve<IMapEntryDatabaseRepository>().GetAll().Select(e => e.Id));
                Assert.Equal(6, TestApp.Resolve<ISpeedrunStepDatabaseRepository>().GetAll().Count);
                Assert.Equal(3, TestApp.Resolve<IEnemyDatabaseRepository>().GetAll().Count);
                Assert.Single(TestApp.Resolve<ITipsAndTricksDatabaseRepository>().GetAll());
            }
        }

        [Fact]
        public void DoneEntriesSurviveARestart()
        {
            using (var app = Start())
            {
                TestApp.Resolve<IMapDataService>().Import(new[] { File(app, "overworld") });
                Menu(app, "Collectables");
                // Marks an entry done from the collectables list. After the restart, the
                // statistics still count one Anemoculus done.
                app.Do("toggle " + app.NumberOf("[ ]"));
                app.Restart();
                Assert.Contains("Anemoculus - 1 / 2 - 50.00%", Menu(app, "Statistics"));
            }
        }
    }
}
