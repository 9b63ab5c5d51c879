/*
 * Tests that drive a TestApp through text commands such as "menu", "tap N" and "toggle N" and read
 * its rendered screen as text, finding the numbers of entries, tabs and boxes with regular
 * expressions. Start makes an install whose settings mark the navigation tutorial shown and
 * imports the overworld and underground map data served by the app's backend. The collectable,
 * enemy and tips pages are then checked against that data. Done state is checked on screen and
 * through ISaveDataService, so a toggle must show on other tabs, in the statistics and only for
 * the active mode.
 */
using System.Linq;
using System.Text.RegularExpressions;
using GenshinCompanion.Core.Controls;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Repositories;
using GenshinCompanion.Core.Services;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;

namespace GenshinCompanion.Tests
{
    public class CollectableTests
    {
        /// <summary>
        /// Resolved afresh on every access rather than cached in a field.
        /// </summary>
        private static ISaveDataService SaveData => TestApp.Resolve<ISaveDataService>();

        /// <summary>A new user's install with both map data files imported; it starts on the collectables.</summary>
        private static TestApp Start()
        {
            // The setup callback ignores its argument and only marks the Android navigation
            // tutorial as shown in the settings.
            var app = new TestApp(_ => TestApp.Resolve<IAppSettings>().AndroidNavigationTutorialShown = true);
            Import(app);
            return app;
        }

        /// <summary>
        /// Fetches "api/mapdata/overworld" and "api/mapdata/underground" through app.Get,
        /// deserializes each body to MapData with Newtonsoft and imports both in a single list.
        /// </summary>
        private static void Import(TestApp app)
            => TestApp.Resolve<IMapDataService>().Import(new[] { "overworld", "underground" }.Select(o => JsonConvert.DeserializeObject<MapData>(app.Get("api/mapdata/" + o))).ToList());

        /// <summary>Opens the menu and taps its entry.</summary>
        private static string Menu(TestApp app, string entry)
        {
            app.Do("menu");
            // Menu entries render as lines "N Entry", and the multiline regex takes the number
            // before the exact entry text, allowing a trailing \r. For example, a line "3
            // Statistics" gives "tap 3". An entry not on screen gives an empty group, so the
            // command becomes just "tap ".
            return app.Do("tap " + Regex.Match(app.Screen.Render(), @"(?m)^(\d+) " + Regex.Escape(entry) + @"\r?$").Groups[1].Value);
        }

        /// <summary>
        /// Tabs render on one line after "tabs:" as "1 Anemoculi*  2 Geoculi", with a star on the
        /// selected tab. After the name the regex wants two spaces or the line end, so a name does
        /// not match the start of a longer one. Tab(app, "Geoculi") gives "tap 2".
        /// </summary>
        private static string Tab(TestApp app, string tab)
            => app.Do("tap " + Regex.Match(app.Screen.Render(), @"(?m)tabs:.* (\d+) " + Regex.Escape(tab) + @"\*?(  |\r?$)").Groups[1].Value);

        /// <summary>Toggles the done box of the row with this name.</summary>
        private static string Toggle(TestApp app, string name)
            => app.Do("toggle " + Regex.Match(app.Screen.Render(), @"(\d+) \[[ x]\]\r?\n\s*\d+ " + Regex.Escape(name) + @"\r?\n").Groups[1].Value);

        /// <summary>
        /// The newline required after the name keeps "Anemoculus 1" from matching a row named
        /// "Anemoculus 10".
        /// </summary>
        private static bool Done(string screen, string name) => Regex.IsMatch(screen, @"\[x\]\r?\n\s*\d+ " + Regex.Escape(name) + @"\r?\n");

        /// <summary>The texts stand on the screen's lines in this order, one after another.</summary>
        private static void InOrder(string screen, string texts)
        {
            // Each line is trimmed, which also drops a \r, and loses its leading "N " number. Row
            // markers and box lines are left out, so only texts remain. For example,
            // "Anemoculi|Anemoculus 1|Anemoculus 2|0 / 2" needs the header, both rows and the
            // count footer on consecutive remaining lines.
            var lines = screen.Split('\n').Select(l => Regex.Replace(l.Trim(), @"^\d+ ", string.Empty)).Where(l => l != "[row]" && l != "[ ]" && l != "[x]").ToList();
            var wanted = texts.Split('|');
            var start = lines.IndexOf(wanted[0]);
            // The search starts at the first line equal to the first text, and the whole screen is
            // the failure message.
            Assert.True(start >= 0, screen);
            Assert.Equal(wanted, lines.Skip(start).Take(wanted.Length));
        }

        [Fact]
        public void CollectablePageListsItsKindAndSharesTheDoneStateWithTheStatistics()
        {
            using (var app = Start())
            {
                var screen = Menu(app, "Collectables");
                // The Collectables entry opens on the Anemoculi tab, whose star marks it selected.
                Assert.Contains("tabs: 1 Anemoculi*  2 Geoculi  3 Shrines of Depths  4 Domains  5 Collectables", screen);
                InOrder(screen, "Anemoculi|Anemoculus 1|Anemoculus 2|0 / 2");
                Assert.DoesNotContain("Geoculus", screen);

                screen = Toggle(app, "Anemoculus 1");
                Assert.True(Done(screen, "Anemoculus 1"));
                Assert.Contains("1 / 2", screen);
                // Anemoculus 1 is saved as entry id 4 in the active save, and the statistics count
                // it as 1 of 2, or 50.00%.
                Assert.Equal(new[] { 4 }, SaveData.GetActive().DoneEntries);
                Assert.Contains("Anemoculus - 1 / 2 - 50.00%", Menu(app, "Statistics"));

                // Changing the save directly shows once the page is opened again: with 4 off and 5
                // on, only Anemoculus 2 is done.
                SaveData.SetDone(4, false);
                SaveData.SetDone(5, true);
                screen = Menu(app, "Collectables");
                Assert.False(Done(screen, "Anemoculus 1"));
                Assert.True(Done(screen, "Anemoculus 2"));

                // Done state follows the active mode: after switching to "master", Anemoculus 2
                // shows not done.
                TestApp.Resolve<IAppSettings>().ActiveMode = "master";
                Assert.False(Done(Menu(app, "Collectables"), "Anemoculus 2"));
            }
        }

        /// <summary>
        /// Each case gives the menu entry, the tab, the rows the tab must list, the row to toggle,
        /// the entry id it must save, the block expected after the toggle, and another tab where
        /// the row must then show done. In the first case, the Collectables tab lists all four
        /// kinds, and toggling Geoculus 2 saves id 104 and shows done on the Geoculi tab.
        /// </summary>
        [Theory]
        [InlineData("Collectables", "Collectables", "Anemoculi|Anemoculus 1|Anemoculus 2|0 / 2|Geoculi|Geoculus 1|Geoculus 2|0 / 2|Shrines of Depths|Shrine of Depths 1|0 / 1|Domains|Domain 1|0 / 1", "Geoculus 2", 104, "Geoculi|Geoculus 1|Geoculus 2|1 / 2", "Geoculi")]
        [InlineData("More", "Equipment", "Equipment|Equipment 1|0 / 1", "Equipment 1", 107, "Equipment|Equipment 1|1 / 1", "More")]
        [InlineData("More", "More", "Equipment|Equipment 1|0 / 1|Heart containers|Heart container 1|0 / 1|Other|Other 1|0 / 1", "Other 1", 109, "Other|Other 1|1 / 1", "Other")]
        public void EveryCollectablePageListsItsEntriesBetweenHeaderAndFooterAndTogglesThem(string menu, string tab, string list, string row, int id, string after, string other)
        {
            using (var app = Start())
            {
                Menu(app, menu);
                var screen = Tab(app, tab);
                // The tab's page shows its name as a heading "== Name ==".
                Assert.True(screen.Contains("== " + tab + " =="), screen);
                InOrder(screen, list);

                InOrder(Toggle(app, row), after);
                Assert.Equal(new[] { id }, SaveData.GetActive().DoneEntries);

                // Another tab shows the row done when it comes up.
                Assert.True(Done(Tab(app, other), row));
            }
        }

        [Fact]
        public void EnemyPageListsTheEnemiesUnderTheirCategoryShowingWhatEachHas()
        {
            using (var app = new TestApp(_ => TestApp.Resolve<IAppSettings>().AndroidNavigationTutorialShown = true))
            {
                // Before any map data is imported, the enemies page shows no rows.
                Assert.DoesNotContain("[row]", Menu(app, "Enemies"));
                Import(app);
                var screen = Menu(app, "Enemies");

                // Each enemy lists only the fields it has. Cryo Slime has no health points or
                // locations, so its name is followed directly by "Drops:".
                InOrder(screen, "Hilichurls|Hilichurl|Health points:|480|Small and quick to anger.|Locations:|Camps all over the overworld.|Drops:|Damaged Mask, Firm Arrowhead|Slimes|Cryo Slime|Drops:|Slime Condensate|Geo Slime");
                InOrder(screen, "Guardians|Ruin Guard|Health points:|3200|Locations:|Old ruins.");
                // Across the screen, only three enemies show a Drops label.
                Assert.Equal(3, Regex.Matches(screen, "Drops:").Count);

                // Only the hilichurl has a picture of its own.
                var rows = ((ITemplatedItemsView<Cell>)((ContentPage)app.Phone.VisiblePages().Last()).Content).TemplatedItems;
                // The list's groups are walked in order. Each cell's view is a Grid of Frames, and
                // each Frame holds a Grid with exactly one DatabaseImage, so Single throws if a
                // card holds none or two. The images' IsVisible values are read card by card.
                var images = Enumerable.Range(0, rows.Count).SelectMany(g => rows.GetGroup(g)).SelectMany(c => ((Grid)((ViewCell)c).View).Children)
                    .Select(f => ((Grid)((Frame)f).Content).Children.OfType<DatabaseImage>().Single().IsVisible);
                Assert.Equal(new[] { true, false, false, false }, images);
            }
        }

        [Fact]
        public void TipsPageListsTheTipsOfTheDownloadedMapData()
        {
            using (var app = new TestApp(_ => TestApp.Resolve<IAppSettings>().AndroidNavigationTutorialShown = true))
            {
                // Tips, too, need imported map data; before it the page shows no rows.
                Assert.DoesNotContain("[row]", Menu(app, "Tips and tricks"));
                Import(app);
                InOrder(Menu(app, "Tips and tricks"), "Track your progress|Mark what you have found on the map: the statistics count it for the active mode.");
            }
        }
    }
}
