// Stand-in for the phone's screen: prints the page shown as numbered text and carries out the
// user's commands on it (tap, type, toggle, pick, back, menu, answer, map gestures, lifecycle, network).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GenshinCompanion.Core.Controls;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.ViewModels;
using Mapsui;
using Mapsui.Layers;
using Mapsui.UI.Forms;
using Plugin.Segmented.Control;
using Xamarin.Essentials;
using Xamarin.Essentials.StandIn;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    /// <summary>
    /// Each Render numbers the shown elements in the order it prints them and keeps them as
    /// targets, so the numbers in a command refer to the screen printed last. Execute runs the
    /// command, lets the phone pump its pending work and then renders again, which renumbers
    /// everything.
    /// </summary>
    public sealed class TextScreen
    {
        private readonly List<object> _targets = new List<object>();
        private readonly StringBuilder _text = new StringBuilder();
        private int _depth;

        public TextScreen(Func<Phone> phone)
        {
            PhoneSource = phone;
            Commands = new Dictionary<string, Action<string[]>>
            {
                ["tap"] = a => Tap(Target(a)),
                ["type"] = a => Type(Target(a), Rest(a, 2)),
                ["toggle"] = a => Toggle(Target(a)),
                ["pick"] = a => Pick(Target(a), Rest(a, 2)),
                ["back"] = a => Back(),
                ["menu"] = a => Menu(),
                ["answer"] = a => Answer(Rest(a, 1)),
                ["map"] = MapGesture,
                ["sleep"] = a => Phone.Sleep(),
                ["resume"] = a => Phone.Resume(),
                ["online"] = a => DeviceState.SetNetwork(NetworkAccess.Internet, ConnectionProfile.WiFi),
                ["offline"] = a => DeviceState.SetNetwork(NetworkAccess.None),
                ["cellular"] = a => DeviceState.SetNetwork(NetworkAccess.Internet, ConnectionProfile.Cellular),
            };
        }

        private Func<Phone> PhoneSource { get; }
        private Phone Phone => PhoneSource();

        /// <summary>The commands by their first word; each gets the command's words.</summary>
        public Dictionary<string, Action<string[]>> Commands { get; }

        /// <summary>Carries out one command line and answers the screen after it (or what went wrong, then the screen).</summary>
        public string Execute(string line)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string error = null;
            if (words.Length == 0) return Render();
            if (!Commands.TryGetValue(words[0].ToLowerInvariant(), out var command)) error = "unknown command: " + words[0];
            else
            {
                try
                {
                    command(words);
                    Phone.Pump();
                }
                catch (Exception e) when (e is ArgumentException || e is InvalidOperationException)
                {
                    error = e.Message;
                }
                catch (Exception e)
                {
                    error = "the app failed: " + e.GetBaseException().Message;
                }
            }
            return (error == null ? string.Empty : "?? " + error + Environment.NewLine) + Render();
        }

        /// <summary>The page shown: title, tabs, toolbar, every visible element numbered, then the open alerts.</summary>
        public string Render()
        {
            _targets.Clear();
            _text.Clear();
            _depth = 0;
            var pages = Phone.VisiblePages();
            var menu = pages.OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented)?.Flyout;
            var screen = menu ?? pages.LastOrDefault();
            if (screen == null) return "(nothing shown)" + Environment.NewLine;

            _text.AppendLine("== " + (screen.Title ?? string.Empty) + (menu != null ? " (menu)" : string.Empty) + " ==");
            foreach (var tabs in pages.OfType<TabbedPage>())
                Line("tabs: " + string.Join("  ", tabs.Children.Select(c => Number(c) + " " + c.Title + (c == tabs.CurrentPage ? "*" : string.Empty))), false);
            var toolbar = (menu == null ? pages : new List<Page> { menu }).SelectMany(p => p.ToolbarItems).ToList();
            if (toolbar.Count > 0) Line("toolbar: " + string.Join("  ", toolbar.Select(t => Number(t) + " " + t.Text)), false);
            Walk(screen);

            foreach (var alert in Phone.Alerts)
            {
                switch (alert)
                {
                    case AlertArguments a:
                        _text.AppendLine("!! " + a.Title + ": " + a.Message + "  [answer: " + string.Join(" / ", new[] { a.Accept, a.Cancel }.Where(s => s != null)) + "]");
                        break;
                    case ActionSheetArguments s:
                        _text.AppendLine("!! " + s.Title + "  [answer: " + string.Join(" / ", s.Buttons.Concat(new[] { s.Destruction, s.Cancel }).Where(b => b != null)) + "]");
                        break;
                    case PromptArguments p:
                        _text.AppendLine("!! " + p.Title + ": " + p.Message + "  [answer: your text / " + p.Cancel + "]");
                        break;
                }
            }
            return _text.ToString();
        }

        private void Walk(Element element)
        {
            // An element at opacity 0 or shrunk to (near) nothing can't be seen on a phone either.
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity == 0 || Math.Abs(visual.Scale * visual.ScaleX) < 0.05 || Math.Abs(visual.Scale * visual.ScaleY) < 0.05)) return;
            switch (element)
            {
                case ContentPage content:
                    if (content.Content != null) Walk(content.Content);
                    return;
                case Label label:
                    var text = LabelText(label);
                    if (!string.IsNullOrWhiteSpace(text)) Line(Number(label) + " " + text + Tappable(label));
                    return;
                case Button button:
                    Line(Number(button) + " [" + button.Text + "]" + Disabled(button));
                    return;
                case ImageButton imageButton:
                    Line(Number(imageButton) + " [image " + (imageButton.StyleId ?? imageButton.Source?.ToString()) + "]" + Disabled(imageButton));
                    return;
                case SearchBar search:
                    Line(Number(search) + " [search: " + search.Text + " | " + search.Placeholder + "]");
                    return;
                case Entry entry:
                    Line(Number(entry) + " [entry: " + entry.Text + " | " + entry.Placeholder + "]" + Disabled(entry));
                    return;
                case Editor editor:
                    Line(Number(editor) + " [editor: " + editor.Text + "]");
                    return;
                case Switch toggle:
                    Line(Number(toggle) + " [switch: " + (toggle.IsToggled ? "on" : "off") + "]" + Disabled(toggle));
                    return;
                case CheckBox check:
                    Line(Number(check) + " [" + (check.IsChecked ? "x" : " ") + "]" + Disabled(check));
                    return;
                case Picker picker:
                    Line(Number(picker) + " [picker " + picker.Title + ": " + PickerItems(picker).ElementAtOrDefault(picker.SelectedIndex) + " | " + string.Join(", ", PickerItems(picker)) + "]" + Disabled(picker));
                    return;
                case SegmentedControl segments:
                    Line(Number(segments) + " [segments: " + string.Join(" | ", segments.Children.Select((c, i) => i == segments.SelectedSegment ? "*" + c.Text + "*" : c.Text)) + "]");
                    return;
                case Slider slider:
                    Line(Number(slider) + " [slider: " + slider.Value.ToString("0.##") + " of " + slider.Minimum + ".." + slider.Maximum + "]");
                    return;
                case ExtendedMapControl map:
                    WalkMap(map);
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning) Line("[busy]", false);
                    return;
                case ListView list:
                    WalkList(list);
                    return;
                case TableView table:
                    foreach (var section in table.Root)
                    {
                        if (!string.IsNullOrEmpty(section.Title)) Line("-- " + section.Title + " --", false);
                        foreach (var cell in section) WalkCell(cell);
                    }
                    return;
            }
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                Line(Number(view) + " [tap]");
                // Only its children: a tappable view that is no layout (an image) has nothing more to show.
                _depth++;
                foreach (var child in ((IElementController)element).LogicalChildren) Walk(child);
                _depth--;
                return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren) Walk(child);
        }

        /// <summary>The map: where it looks, its zoom and level, then each entry shown on screen.</summary>
        private void WalkMap(ExtendedMapControl map)
        {
            var viewport = map.Map.Navigator.Viewport;
            var level = (map.BindingContext as MapViewModel)?.SelectedMapLevel?.Level ?? 0;
            Line(string.Format(CultureInfo.InvariantCulture, "[map: centre {0:0.##}, {1:0.##} | zoom {2:0}% | level {3}]", viewport.CenterX, viewport.CenterY, map.ZoomPercentage, level));
            var features = map.Map.Layers.OfType<MemoryLayer>().Where(l => l.Enabled).SelectMany(l => l.Features).OfType<PointFeature>()
                .Where(f => OnScreen(map, f.Point)).ToList();
            foreach (var feature in features)
                Line(string.Format(CultureInfo.InvariantCulture, "  * {0} at {1:0.##}, {2:0.##}{3}", ((MapEntry)feature["entry"]).Name, feature.Point.X, feature.Point.Y, (bool)feature["done"] ? " (done)" : string.Empty));
        }

        private static bool OnScreen(MapControl map, MPoint point)
        {
            var viewport = map.Map.Navigator.Viewport;
            return Math.Abs(point.X - viewport.CenterX) <= viewport.Width * viewport.Resolution / 2
                   && Math.Abs(point.Y - viewport.CenterY) <= viewport.Height * viewport.Resolution / 2;
        }

        /// <summary>map tap|doubletap|longtap LON LAT: the gesture on the map shown, at a place on screen.</summary>
        private void MapGesture(string[] words)
        {
            var types = new Dictionary<string, TapType> { ["tap"] = TapType.Single, ["doubletap"] = TapType.Double, ["longtap"] = TapType.Long };
            if (words.Length != 4 || !types.TryGetValue(words[1].ToLowerInvariant(), out var type)
                || !double.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude)
                || !double.TryParse(words[3], NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude))
                throw new ArgumentException("usage: map tap|doubletap|longtap LONGITUDE LATITUDE");
            var map = Find<MapControl>(Phone.VisiblePages().LastOrDefault()) ?? throw new InvalidOperationException("no map is shown");
            var position = new MPoint(longitude, latitude);
            if (!OnScreen(map, position)) throw new ArgumentException("that place is not on the screen");
            map.SendTap(type, position);
        }

        private static T Find<T>(Element element) where T : VisualElement
        {
            if (element is VisualElement visual && !visual.IsVisible) return null;
            if (element is T found) return found;
            var children = element is ContentPage page ? new[] { (Element)page.Content } : ((IElementController)element)?.LogicalChildren ?? Enumerable.Empty<Element>();
            return children.Select(Find<T>).FirstOrDefault(f => f != null);
        }

        private void WalkList(ListView list)
        {
            var controller = (IListViewController)list;
            if (controller.HeaderElement != null) Walk(controller.HeaderElement);
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < items.Count; g++)
                {
                    var group = items.GetGroup(g);
                    if (group.HeaderContent != null) WalkCell(group.HeaderContent);
                    for (var i = 0; i < group.Count; i++) WalkCell(group[i], list, g, i);
                }
            }
            else
            {
                for (var i = 0; i < items.Count; i++) WalkCell(items[i], list, -1, i);
            }
            if (controller.FooterElement != null) Walk(controller.FooterElement);
        }

        private void WalkCell(Cell cell, ListView list = null, int group = -1, int index = -1)
        {
            if (!cell.IsEnabled && cell is TextCell empty && string.IsNullOrEmpty(empty.Text)) return;
            var target = list == null ? (object)cell : new Row(list, group, index, cell);
            switch (cell)
            {
                case SwitchCell switchCell:
                    Line(Number(switchCell) + " [switch " + switchCell.Text + ": " + (switchCell.On ? "on" : "off") + "]");
                    break;
                case EntryCell entryCell:
                    Line(Number(entryCell) + " [entry " + entryCell.Label + ": " + entryCell.Text + "]");
                    break;
                case TextCell textCell:
                    Line(Number(target) + " " + textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? string.Empty : " — " + textCell.Detail) + (cell.IsEnabled ? string.Empty : " (disabled)"));
                    break;
                case ViewCell viewCell:
                    Line(Number(target) + " [row]");
                    Nested(viewCell.View);
                    break;
            }
        }

        private void Nested(Element element)
        {
            _depth++;
            if (element is Layout || element is ContentView || element is ScrollView)
                foreach (var child in ((IElementController)element).LogicalChildren) Walk(child);
            else if (element != null) Walk(element);
            _depth--;
        }

        private void Line(string text, bool indent = true) => _text.Append(' ', indent ? 2 * _depth : 0).AppendLine(text);

        private string Number(object target)
        {
            _targets.Add(target);
            return _targets.Count.ToString();
        }

        private static string Disabled(VisualElement element) => element.IsEnabled ? string.Empty : " (disabled)";

        private static string Tappable(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? " [tap]" : string.Empty;

        private static string LabelText(Label label)
        {
            var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
            return label.TextType == TextType.Html && text != null ? Regex.Replace(Regex.Replace(text, "<br\\s*/?>", " "), "<[^>]+>", string.Empty) : text;
        }

        private static List<string> PickerItems(Picker picker) => picker.Items.ToList();

        private object Target(string[] words)
        {
            if (words.Length < 2 || !int.TryParse(words[1], out var number) || number < 1 || number > _targets.Count)
                throw new ArgumentException("no element with that number");
            return _targets[number - 1];
        }

        private static string Rest(string[] words, int from) => string.Join(" ", words.Skip(from));

        private void Tap(object target)
        {
            switch (target)
            {
                case Button button when button.IsEnabled: ((IButtonController)button).SendClicked(); break;
                case ImageButton imageButton when imageButton.IsEnabled: ((IButtonController)imageButton).SendClicked(); break;
                case ToolbarItem item: ((IMenuItemController)item).Activate(); break;
                case Page tab when tab.Parent is TabbedPage tabs: tabs.CurrentPage = tab; break;
                case Row row when row.Group < 0: row.List.NotifyRowTapped(row.Index, row.Cell); break;
                case Row row: row.List.NotifyRowTapped(row.Group, row.Index, row.Cell); break;
                case Cell cell when cell.IsEnabled: typeof(Cell).GetMethod("OnTapped", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(cell, null); break;
                case Switch _: case CheckBox _: case SwitchCell _: Toggle(target); break;
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped(view);
                    break;
                case VisualElement element when !element.IsEnabled: throw new InvalidOperationException("that element is disabled");
                // A touch on a view without a gesture of its own reaches the tappable view around it.
                case View view when view.Parent is View parent: Tap(parent); break;
                default: throw new ArgumentException("that element can't be tapped");
            }
        }

        private static void Type(object target, string text)
        {
            switch (target)
            {
                // The search button is pressed every time text is typed here, and there is no
                // enabled check, so a disabled SearchBar still takes text, unlike one on a phone.
                case SearchBar search:
                    search.Text = text;
                    ((ISearchBarController)search).OnSearchButtonPressed();
                    break;
                // Completed is raised after every typed text, as if Return were pressed, while on
                // a phone an Entry raises it only when the user presses Return.
                case Entry entry when entry.IsEnabled:
                    Focus(entry, true);
                    entry.Text = text;
                    ((IEntryController)entry).SendCompleted();
                    Focus(entry, false);
                    break;
                // A disabled Editor still takes text here, which a disabled Editor on a phone
                // would refuse.
                case Editor editor:
                    Focus(editor, true);
                    editor.Text = text;
                    Focus(editor, false);
                    break;
                case EntryCell cell: cell.Text = text; break;
                default: throw new ArgumentException("that element takes no text");
            }
        }

        private static void Focus(VisualElement element, bool focused)
            => element.SetValue((BindablePropertyKey)typeof(VisualElement).GetField("IsFocusedPropertyKey", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(null), focused);

        private static void Toggle(object target)
        {
            switch (target)
            {
                case Switch toggle when toggle.IsEnabled: toggle.IsToggled = !toggle.IsToggled; break;
                case CheckBox check when check.IsEnabled: check.IsChecked = !check.IsChecked; break;
                // A disabled SwitchCell still toggles here, though on a phone a disabled cell
                // can't be switched.
                case SwitchCell cell: cell.On = !cell.On; break;
                default: throw new ArgumentException("that element can't be toggled");
            }
        }

        private static void Pick(object target, string item)
        {
            switch (target)
            {
                case Picker picker when picker.IsEnabled:
                    picker.SelectedIndex = IndexOf(PickerItems(picker), item);
                    break;
                case SegmentedControl segments:
                    segments.SelectedSegment = IndexOf(segments.Children.Select(c => c.Text).ToList(), item);
                    break;
                case Slider slider when slider.IsEnabled:
                    // A value outside Minimum..Maximum is refused with an error here, whereas
                    // Xamarin.Forms' Slider clamps a Value set out of range into that range.
                    if (!double.TryParse(item, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) || value < slider.Minimum || value > slider.Maximum)
                        throw new ArgumentException("no such value: " + item);
                    slider.Value = value;
                    break;
                default: throw new ArgumentException("that element has nothing to pick");
            }
        }

        private static int IndexOf(List<string> items, string item)
        {
            var index = items.FindIndex(i => string.Equals(i, item, StringComparison.OrdinalIgnoreCase));
            return index >= 0 ? index : throw new ArgumentException("no such item: " + item);
        }

        private void Back()
        {
            var main = Phone.App.MainPage;
            var modal = main.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed()) _ = main.Navigation.PopModalAsync();
            }
            else if (!main.SendBackButtonPressed()) throw new InvalidOperationException("nothing to go back to");
        }

        private void Menu()
        {
            var flyout = Phone.VisiblePages().OfType<FlyoutPage>().FirstOrDefault() ?? throw new InvalidOperationException("this page has no menu");
            flyout.IsPresented = !flyout.IsPresented;
        }

        private void Answer(string text)
        {
            var alert = Phone.Alerts.FirstOrDefault() ?? throw new InvalidOperationException("no alert is open");
            bool Is(string answer) => answer != null && string.Equals(answer, text, StringComparison.OrdinalIgnoreCase);
            switch (alert)
            {
                case AlertArguments a when Is(a.Accept): a.SetResult(true); break;
                case AlertArguments a when Is(a.Cancel): a.SetResult(false); break;
                case ActionSheetArguments s when s.Buttons.Concat(new[] { s.Destruction, s.Cancel }).Any(Is): s.SetResult(s.Buttons.Concat(new[] { s.Destruction, s.Cancel }).First(Is)); break;
                case PromptArguments p: p.SetResult(Is(p.Cancel) ? null : text); break;
                default: throw new ArgumentException("no such answer: " + text);
            }
            Phone.Alerts.Remove(alert);
        }

        /// <summary>A row of a list, with where it stands so a tap selects it as the list would.</summary>
        private sealed class Row
        {
            public Row(ListView list, int group, int index, Cell cell)
            {
                List = list;
                Group = group;
                Index = index;
                Cell = cell;
            }

            public ListView List { get; }
            public int Group { get; }
            public int Index { get; }
            public Cell Cell { get; }
        }
    }
}
