/*
 * Tests for the map page's filter and community tabs and for the user's teleporter reports, built
 * on MapTests' helpers (StartWithMap, Page, Tap, TapRow, OpenMap), which are imported statically.
 * A report is made by tapping a map point and then a button in its popup. The tests check that the
 * report is kept in the settings by its type, sent to the backend when sync is on, shown in the
 * community view, and seen by a second install booted against the same server. They also check
 * that switching tabs moves the tabs and reorders the FastLayerView's layers.
 */
using System;
using System.IO;
using System.Linq;
using GenshinCompanion.Core.Controls;
using GenshinCompanion.Core.Controls.FastLayer;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Services;
using Host;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;
using static GenshinCompanion.Tests.MapTests;
using ReportType = GenshinCompanion.Core.Services.ReportEventArgs.ReportType;

namespace GenshinCompanion.Tests
{
    /// <summary>The map's community tab and the user's teleporter reports.</summary>
    public class CommunityTests
    {
        /// <summary>
        /// Resolved on every access, never held across steps.
        /// </summary>
        private static IAppSettings Settings => TestApp.Resolve<IAppSettings>();

        /// <summary>Opens the teleporter's popup at the place and taps the report button.</summary>
        private static string Report(TestApp app, string place, string button)
        {
            app.Do("map tap " + place);
            // Buttons render as "[Label]". For example, Report(app, "12.6 40.2", "Dormant")
            // reaches the teleporter at 12.5, 40.25.
            return Tap(app, "[" + button + "]");
        }

        /// <summary>
        /// The layer names come in ChildrenLayers order, joined with commas. With the filter view
        /// the order is "CommunityData,MapWidgets,CustomMapLayers", and with the community view
        /// MapWidgets comes first.
        /// </summary>
        private static string Layers(TestApp app) => string.Join(",", Page(app).FindByName<FastLayerView>("LayeredView").ChildrenLayers.Select(l => l.Name));

        [Fact]
        public void CommunityTabShowsTheServersReportsAndTheFilterTabReturnsToTheFilteredEntries()
        {
            using (var app = StartWithMap())
            {
                // A report is sent straight through IHttpClientService, and Pump runs the phone
                // until the returned task has completed.
                var sent = TestApp.Resolve<IHttpClientService>().AddReport(new MapReport { Type = ReportType.DormantLocation, Longitude = 30, Latitude = 22.75, Region = "overworld", Reporter = "Bo" });
                app.Phone.Pump(() => sent.IsCompleted);
                var page = Page(app);
                var filterTab = page.FindByName<SegmentTab>("FilterTab");
                var communityTab = page.FindByName<SegmentTab>("CommunityTab");
                var offset = page.FindByName<BoxView>("CommunityHorizontalOffset").Width;
                // The community tab starts shifted right by the width of the
                // CommunityHorizontalOffset box.
                Assert.True(offset > 0 && communityTab.TranslationX == offset);
                Assert.Equal("CommunityData,MapWidgets,CustomMapLayers", Layers(app));

                var screen = TapRow(app, "Community");
                // The community view lists the server's reports as "Type: Label at X, Y", leaves
                // out the user's own markers such as the chest, and names the last reporter.
                Assert.Contains("* Teleport Waypoint: Dormant at 30, 22.75", screen);
                Assert.DoesNotContain("Common Chest", screen);
                Assert.Contains("Last updated by", screen);
                Assert.Equal("Bo", page.ViewModel.LastUpdatedBy);
                // With the community view shown, the filter tab is at 0.
                Assert.Equal(0, filterTab.TranslationX);
                Assert.Equal("MapWidgets,CommunityData,CustomMapLayers", Layers(app));
                // Tapping near the reported teleporter shows who reported it.
                Assert.Contains("Reported by Bo", app.Do("map tap 30.1 22.7"));
                TapRow(app, "✕");

                screen = TapRow(app, "My map");
                // My map shows the user's markers again, the waypoint among them, without the
                // last-updated line.
                Assert.Contains("* Common Chest at 21, 31.25", screen);
                Assert.Contains("* Teleport Waypoint at 30, 22.75", screen);
                Assert.DoesNotContain("Last updated by", screen);
                // Each tapped tab pops back: both stay on screen.
                Assert.Contains("My map", screen);
                Assert.Contains("Community", screen);
                Assert.Equal(offset, communityTab.TranslationX);
                Assert.Equal("CommunityData,MapWidgets,CustomMapLayers", Layers(app));

                // The filter tab does nothing while the filter view shows; the community tab shown switches back.
                Assert.Contains("Common Chest", TapRow(app, "My map"));
                TapRow(app, "Community");
                Assert.Contains("Common Chest", TapRow(app, "Community"));
                Assert.Equal("CommunityData,MapWidgets,CustomMapLayers", Layers(app));
            }
        }

        [Fact]
        public void EachTeleporterReportIsKeptTakesTheMarkerOffAsItSaysAndReachesAnotherInstall()
        {
            // A data folder for the second install, unique per run. The finally block deletes it
            // even when an assertion fails.
            var other = Path.Combine(Path.GetTempPath(), "app-test-" + Guid.NewGuid().ToString("N"));
            using (var app = StartWithMap())
            {
                // Reports are sent under the forename and surname joined by a space, "Ann Lee".
                Settings.UserForename = "Ann";
                Settings.UserSurname = "Lee";
                // A dormant report leaves the marker on screen, while "Working again" and "Not
                // there" take their marker off.
                Assert.Contains("* Teleport Waypoint at 12.5, 40.25", Report(app, "12.6 40.2", "Dormant"));
                Assert.DoesNotContain("at 30, 22.75", Report(app, "30.1 22.7", "Working again"));
                Assert.DoesNotContain("at 12.5, 40.25", Report(app, "12.6 40.2", "Not there"));

                var reports = Settings.UserReports;
                // UserReports is keyed by report type, one pin each. TimeSpanReference is true for
                // the dormant and not-present reports and false for the working-again one.
                Assert.Equal(new[] { (12.5, 40.25, true), (30, 22.75, false), (12.5, 40.25, true) },
                    new[] { ReportType.DormantLocation, ReportType.UndormantLocation, ReportType.NotPresent }
                        .Select(t => reports[t].Single()).Select(p => (p.Location.X, p.Location.Y, p.TimeSpanReference)));
                Assert.All(reports.Values, pins => Assert.Equal("overworld", pins.Single().Region));
                var onServer = app.Get("api/reports?region=overworld");
                // All three reports reach the server under the user's name.
                Assert.Equal(3, JsonConvert.DeserializeObject<MapReport[]>(onServer).Count(r => r.Reporter == "Ann Lee"));
                var viewModel = Page(app).ViewModel;
                Assert.Equal("Ann Lee", viewModel.LastUpdatedBy);
                // LastUpdated is compared with UtcNow, so it must be held in UTC.
                Assert.True(DateTime.UtcNow - viewModel.LastUpdated < TimeSpan.FromMinutes(1));

                // A revived teleporter's marker is back once the map opens again; one not present stays off.
                var screen = OpenMap(app);
                Assert.Contains("* Teleport Waypoint at 30, 22.75", screen);
                Assert.DoesNotContain("at 12.5, 40.25", screen);
                app.Restart();
                // The not-present marker stays off after a restart, so the report is kept across
                // runs.
                Assert.DoesNotContain("at 12.5, 40.25", app.Screen.Render());

                try
                {
                    // Boots a second install with its own data folder against the same server,
                    // with its tutorial marked shown. The test then imports only the overworld
                    // data and opens the map there.
                    Phone.Boot(other, app.ServerAddress, () => Settings.AndroidNavigationTutorialShown = true);
                    app.Do("answer OK");
                    TestApp.Resolve<IMapDataService>().Import(new[] { JsonConvert.DeserializeObject<MapData>(app.Get("api/mapdata/overworld")) });
                    OpenMap(app);
                    screen = TapRow(app, "Community");
                    // The other install sees Ann Lee's reports, each with its label.
                    Assert.Contains("* Teleport Waypoint: Not there at 12.5, 40.25", screen);
                    Assert.Contains("* Teleport Waypoint: Working again at 30, 22.75", screen);
                    Assert.Contains("Ann Lee", screen);
                }
                finally
                {
                    Directory.Delete(other, true);
                }
            }
        }

        [Fact]
        public void WithSyncOffAReportIsKeptButNotSentAndLastUpdatedStays()
        {
            using (var app = StartWithMap())
            {
                Settings.UserSync = false;
                Report(app, "12.6 40.2", "Dormant");
                // With sync off, the report is still kept in the settings, but the server's list
                // for the region stays empty.
                Assert.Single(Settings.UserReports[ReportType.DormantLocation]);
                Assert.Equal("[]", app.Get("api/reports?region=overworld"));
                Assert.Null(Page(app).ViewModel.LastUpdatedBy);
                // Nothing was sent, so neither the last reporter nor the time is set.
                Assert.Null(Page(app).ViewModel.LastUpdated);
                Assert.Contains("No reports on this map yet.", TapRow(app, "Community"));
            }
        }

        [Fact]
        public void TheCommunityViewKeepsItsOwnFilterAndSaysWhenTheServerCannotBeReached()
        {
            using (var app = StartWithMap())
            {
                Report(app, "12.6 40.2", "Dormant");
                TapRow(app, "Community");
                app.Do("tap 1");
                // Toggles the row numbered one after the "Locations" heading; the next assertions
                // show that it hides the teleport waypoints.
                app.Do("toggle " + (int.Parse(app.NumberOf("Locations")) + 1));
                Assert.DoesNotContain("Teleport Waypoint", Tap(app, "[Save and close]"));
                Assert.Contains("* Teleport Waypoint at 12.5, 40.25", TapRow(app, "My map"));
                // The community view's filter is not stored in Settings.MapFilter, so My map still
                // shows the waypoint.
                Assert.DoesNotContain("teleporter", JsonConvert.SerializeObject(Settings.MapFilter));
                Assert.DoesNotContain("Teleport Waypoint", TapRow(app, "Community"));

                TapRow(app, "My map");
                // With the backend stopped, a report is still kept locally, making two dormant
                // reports.
                app.StopBackend();
                Report(app, "30.1 22.7", "Dormant");
                Assert.Equal(2, Settings.UserReports[ReportType.DormantLocation].Count);
                // The community view then shows an error line instead of reports.
                Assert.Contains("!! Error: The community reports could not be loaded.", TapRow(app, "Community"));
            }
        }
    }
}
