/*
 * Tests the map page through TestApp: rendered entries, opening an entry and marking it done, the
 * filter, search, the selection among close entries, user markers, level buttons and zoom.
 * StartWithMap imports both map data options straight from the backend and opens the map, so the
 * tests built on it begin on a populated map. The map is item 1 of the menu, which OpenMap taps.
 * Gestures are sent as commands carrying map coordinates. Results are read from the rendered
 * screen, from save data, or from the page's view model and map control. Tests that change a
 * setting directly reopen the map afterwards so the page shows the new value.
 */
using System.Linq;
using GenshinCompanion.Core.Controls;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Model.Messages;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Pages;
using GenshinCompanion.Core.Services;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using Xunit;

namespace GenshinCompanion.Tests
{
    /// <summary>The map page: entries, filter, search, selection, user markers, levels, zoom.</summary>
    public class MapTests
    {
        private static IAppSettings Settings => TestApp.Resolve<IAppSettings>();
        private static ISaveDataService SaveData => TestApp.Resolve<ISaveDataService>();

        /// <summary>
        /// Single throws unless exactly one MapPage is visible.
        /// </summary>
        internal static MapPage Page(TestApp app) => app.Phone.VisiblePages().OfType<MapPage>().Single();

        /// <summary>A start with both map data files imported and the map open.</summary>
        internal static TestApp StartWithMap()
        {
            var app = new TestApp(_ => Settings.AndroidNavigationTutorialShown = true);
            app.Do("answer OK");
            // Fetches and deserialises both options and imports them in one call, so the map holds
            // their merged data.
            TestApp.Resolve<IMapDataService>().Import(new[] { "overworld", "underground" }.Select(o => JsonConvert.DeserializeObject<MapData>(app.Get("api/mapdata/" + o))).ToList());
            OpenMap(app);
            return app;
        }

        internal static string OpenMap(TestApp app)
        {
            app.Do("menu");
            // The map is item 1 of the side menu. The screen rendered after the tap is returned.
            return app.Do("tap 1");
        }

        /// <summary>
        /// Taps the line numbered for the first occurrence of the text that NumberOf finds.
        /// </summary>
        internal static string Tap(TestApp app, string text) => app.Do("tap " + app.NumberOf(text));

        /// <summary>Taps the tappable row holding the text (the numbered line before it).</summary>
        internal static string TapRow(TestApp app, string text)
            => app.Do("tap " + (int.Parse(app.Screen.Render().Split('\n').Select(l => l.Trim()).First(l => l.Length > 0 && char.IsDigit(l[0]) && l.Contains(text)).Split(' ')[0]) - 1));

        [Fact]
        public void MapShowsTheDownloadedEntriesAndATappedEntryIsMarkedDone()
        {
            // Built without the shared start helper, so the no-data alert is still showing.
            using (var app = new TestApp(_ => Settings.AndroidNavigationTutorialShown = true))
            {
                Assert.Contains("!! Warning: No map data is downloaded yet.", app.Screen.Render());
                // Answering the alert leads to the download page.
                Assert.Contains("== Map download ==", app.Do("answer OK"));
                Tap(app, "[Download]");
                // Waits for the download's alert and answers it before the map opens.
                app.Phone.Pump(() => app.Phone.Alerts.Count > 0);
                app.Do("answer OK");

                var screen = OpenMap(app);
                // The map opens at its starting centre, zoom 0% and level 0. No Geoculus entry is
                // listed after this download.
                Assert.Contains("[map: centre 21.75, 31 | zoom 0% | level 0]", screen);
                Assert.Contains("* Teleport Waypoint at 12.5, 40.25", screen);
                Assert.DoesNotContain("Geoculus", screen);

                // A tap slightly off the waypoint's exact position still opens its detail, with
                // its description and an unchecked box.
                screen = app.Do("map tap 12.6 40.2");
                Assert.Contains("On the hill above the lake", screen);
                Assert.Contains("[ ]", screen);
                // Checking the box marks entry 1 done, and the map lists it as done.
                Assert.Contains("* Teleport Waypoint at 12.5, 40.25 (done)", app.Do("toggle " + app.NumberOf("[ ]")));
                Assert.Equal(new[] { 1 }, SaveData.GetActive().DoneEntries);

                app.Do("menu");
                // The statistics count it as 1 of 3 waypoints.
                Assert.Contains("Teleport Waypoint - 1 / 3", Tap(app, "Statistics"));

                OpenMap(app);
                // Setting RemoveAds and publishing the event makes the open page drop its ad area,
                // with no reopening needed.
                Settings.RemoveAds = true;
                TestApp.Resolve<IMvxMessenger>().Publish(new AppEvent(this, AppEvent.OccuredEvent.RemoveAds));
                Assert.DoesNotContain("Loading ads", app.Do("online"));
            }
        }

        [Fact]
        public void FilterHidesTypesAndDoneEntriesOnlyOnceSavedAndSurvivesARestart()
        {
            using (var app = StartWithMap())
            {
                // Entry 4 is done first, so the Undone filter has something to hide.
                SaveData.SetDone(4, true);
                // Item 1 on the map page opens the filter.
                app.Do("tap 1");
                app.Do("pick " + app.NumberOf("[segments:") + " Undone");
                app.Do("toggle " + (int.Parse(app.NumberOf("Chests")) + 1));
                // Closing with ✕ discards the choices: chests are still listed.
                var screen = TapRow(app, "✕");
                Assert.DoesNotContain("[Save and close]", screen);
                Assert.Contains("Common Chest", screen);

                app.Do("tap 1");
                // The reopened filter shows All again, which confirms nothing was kept.
                Assert.Contains("[segments: *All* | Done | Undone]", app.Screen.Render());
                app.Do("pick " + app.NumberOf("[segments:") + " Undone");
                app.Do("toggle " + (int.Parse(app.NumberOf("Chests")) + 1));
                // Once saved, chests are hidden and so is the done Anemoculus 1, while the undone
                // Anemoculus 2 is still listed.
                screen = Tap(app, "[Save and close]");
                Assert.DoesNotContain("Common Chest", screen);
                Assert.DoesNotContain("Anemoculus 1", screen);
                Assert.Contains("Anemoculus 2", screen);

                // After a restart, the saved filter is still applied.
                app.Restart();
                screen = app.Screen.Render();
                Assert.DoesNotContain("Common Chest", screen);
                Assert.DoesNotContain("Anemoculus 1", screen);

                app.Do("tap 1");
                // Reset followed by saving shows chests again.
                Tap(app, "[Reset]");
                Assert.Contains("Common Chest", Tap(app, "[Save and close]"));
            }
        }

        [Fact]
        public void SearchMovesTheMapToTheFoundEntryOnItsLevelOrSaysNothingMatches()
        {
            using (var app = StartWithMap())
            {
                // Typing in the search field lists the matching entries.
                var screen = app.Do("type " + app.NumberOf("[search:") + " geoculus");
                Assert.Contains("Geoculus 1", screen);
                // Choosing a result centres the map on it and switches to its level, -1, where an
                // Iron Chunk nearby is now listed.
                screen = TapRow(app, "Geoculus 2");
                Assert.Contains("[map: centre 31, 21.75 | zoom 0% | level -1]", screen);
                Assert.Contains("* Iron Chunk at 28.75, 22.5", screen);

                screen = app.Do("type " + app.NumberOf("[search:") + " waterfall");
                // A term that matches nothing shows a status line instead.
                Assert.Contains("!! Status: No entry matches your search.", screen);
            }
        }

        [Fact]
        public void ATapOnSeveralEntriesOpensTheSelectionAndTheGestureFollowsTheSetting()
        {
            using (var app = StartWithMap())
            {
                // A tap where several entries lie close together opens a selection list of them.
                var screen = app.Do("map tap 21.2 31.1");
                Assert.Contains("Choose an entry", screen);
                Assert.Contains("Behind the camp", screen);
                // Picking one closes the list and opens that entry's detail.
                screen = TapRow(app, "Hilichurl");
                Assert.DoesNotContain("Choose an entry", screen);
                Assert.Contains("[ ]", screen);

                TapRow(app, "✕");
                // At zoom 80, a tap near the same spot opens one entry's detail directly, without
                // the selection.
                app.Do("pick " + app.NumberOf("[slider:") + " 80");
                screen = app.Do("map tap 21.51 31");
                Assert.DoesNotContain("Choose an entry", screen);
                Assert.Contains("[ ]", screen);

                // With double tap set, a single tap opens nothing and a double tap opens the
                // selection. The map is reopened so the setting applies.
                Settings.MapInteraction = MapInteraction.DoubleTap;
                OpenMap(app);
                Assert.DoesNotContain("Behind the camp", app.Do("map tap 21 31.25"));
                Assert.Contains("Choose an entry", app.Do("map doubletap 21.2 31.1"));
            }
        }

        [Fact]
        public void UserMarkersOfEachColourArePlacedWithTheSetGestureNamedRemovedAndLimited()
        {
            using (var app = StartWithMap())
            {
                // Opens the marker menu and then picks the colour, returning the screen that shows
                // the placement hint.
                string Choose(string colour)
                {
                    Tap(app, "[image usermarker]");
                    return Tap(app, "[image usermarker_" + colour + "]");
                }

                // With the default long-tap gesture, a plain tap places no marker.
                Assert.Contains("Long-tap the map where the marker goes.", Choose("purple"));
                Assert.DoesNotContain("Purple marker", app.Do("map tap 20 30"));
                Assert.Contains("* Purple marker at 20, 30", app.Do("map longtap 20 30"));
                // Renaming in the marker's entry changes its label on the map and its CustomName
                // in save data.
                app.Do("type " + app.NumberOf("[entry: Purple marker") + " Camp");
                Assert.Contains("* Camp at 20, 30", app.Screen.Render());
                Assert.Equal("Camp", SaveData.GetActive().UserMarkers.Single().CustomName);
                // Copying the save to master keeps the name, read there through Name.
                SaveData.Copy("standard", "master");
                Assert.Equal("Camp", SaveData.GetAll()["master"].UserMarkers.Single().Name);

                // A further long tap does not place a second marker; the count stays one.
                app.Do("map longtap 25 35");
                Assert.Single(SaveData.GetActive().UserMarkers);

                Settings.AddUserMarkerAction = MapInteraction.DoubleTap;
                OpenMap(app);
                Assert.Contains("Double-tap the map", Choose("red"));
                app.Do("map doubletap 15 25");
                // Four more colours at the same spot. The markers are kept in placement order.
                foreach (var colour in new[] { "yellow", "green", "aqua", "blue" })
                {
                    Choose(colour);
                    app.Do("map doubletap 15 25");
                }
                Assert.Equal(new[] { "usermarker_purple", "usermarker_red", "usermarker_yellow", "usermarker_green", "usermarker_aqua", "usermarker_blue" },
                    SaveData.GetActive().UserMarkers.Select(m => m.Type));
                Assert.Contains("* Blue marker at 15, 25", app.Screen.Render());

                // The delete button removes the blue marker, the one just placed, leaving five.
                Tap(app, "[image delete]");
                Assert.DoesNotContain("Blue marker", app.Do("online"));
                Assert.Equal(5, SaveData.GetActive().UserMarkers.Count);

                var markers = SaveData.GetActive().UserMarkers;
                // Adds five markers with negative ids, bringing the total to ten. The next
                // placement is refused with a warning and the count stays at 10.
                markers.AddRange(Enumerable.Range(10, 5).Select(i => new UserMarker { Id = -i, Type = "usermarker_red", CustomName = "Old" }));
                SaveData.SetUserMarkers(markers);
                Choose("red");
                Assert.Contains("!! Warning: You have placed as many user markers as you can.", app.Do("map doubletap 15 25"));
                Assert.Equal(10, SaveData.GetActive().UserMarkers.Count);
            }
        }

        [Fact]
        public void LevelButtonsShowTheirLevelAsTheSelectorSettingSays()
        {
            using (var app = StartWithMap())
            {
                // Level buttons are numbered relative to the search field. Offset 3 shows level
                // -1, then offset 1 switches to level 0 and back to level -1.
                var level = int.Parse(app.NumberOf("[search:"));
                var screen = app.Do("tap " + (level + 3));
                Assert.Contains("level -1]", screen);
                Assert.Contains("Shrine of Depths 1", screen);
                Assert.Contains("level 0]", app.Do("tap " + (level + 1)));
                Assert.Contains("level -1]", app.Do("tap " + (level + 1)));

                // With LeftButtons, the view model shows buttons without the icon on the left
                // side. The level -1 button is then at offset 2.
                Settings.MapLevelSelector = MapLevelSelector.LeftButtons;
                OpenMap(app);
                var viewModel = Page(app).ViewModel;
                Assert.True(viewModel.ShowMapLevelButtons && !viewModel.ShowMapLevelIcon && !viewModel.MapLevelOrientationRight);
                Assert.Contains("level -1]", app.Do("tap " + (level + 2)));

                // With None, no tappable item follows the search field on the rendered screen.
                Settings.MapLevelSelector = MapLevelSelector.None;
                OpenMap(app);
                screen = app.Screen.Render();
                Assert.DoesNotContain("[tap]", screen.Substring(screen.IndexOf("[search:")));
            }
        }

        [Fact]
        public void ZoomSliderAndMapZoomFollowEachOther()
        {
            using (var app = StartWithMap())
            {
                // Setting the slider to 50 sets the zoom to 50%, and the waypoint leaves the
                // visible area.
                var screen = app.Do("pick " + app.NumberOf("[slider:") + " 50");
                Assert.Contains("| zoom 50% |", screen);
                Assert.DoesNotContain("Teleport Waypoint at 12.5, 40.25", screen);

                // Halving the resolution on the map control itself moves the zoom to 67% and the
                // slider to 66.67, so the slider follows the map.
                var map = (ExtendedMapControl)Page(app).FindByName("MapsuiMap");
                map.Map.Navigator.ZoomTo(map.Map.Navigator.Viewport.Resolution / 2, 0);
                screen = app.Do("online");
                Assert.Contains("| zoom 67% |", screen);
                Assert.Contains("[slider: 66.67 of 0..100]", screen);

                // Centring on the waypoint brings it back into view and leaves the zoom, and so
                // the slider, unchanged.
                map.NavigateToPoint(12.5, 40.25, null);
                Assert.Contains("* Teleport Waypoint at 12.5, 40.25", app.Do("online"));
                Assert.Contains("[slider: 66.67", app.Screen.Render());
            }
        }
    }
}
