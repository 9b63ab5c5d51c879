/*
 * Builds the data template for one map filter grouping: a header row with a bold title and a
 * switch, then a wrapping list of entries. Each entry's template is picked by a selector whose
 * three templates are looked up by key, first in the page's resources and then in the
 * application's.
 */
using GenshinCompanion.Core.Controls;
using GenshinCompanion.Core.Converters;
using GenshinCompanion.Core.Templates;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GenshinCompanion.Core.Pages
{
    public partial class MapPage : MvxContentPage<ViewModels.MapViewModel>
    {
        private static IValueConverter TimerToBooleanConverter = new TimerToBooleanConverter();
        private DataTemplate CreateFilterGroupingTemplate()
        {
            // The factory runs for each item the template renders, so every grouping gets its own
            // controls, and the bindings resolve against that item.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical
                };

                var header = new SettingsGrid
                {
                    WidthRequest = 340d,
                    HorizontalOptions = LayoutOptions.Start
                };
                header.SetBinding(VisualElement.IsVisibleProperty, "ShowTitle");

                var title = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(title, 0);
                // The title spans columns 0 and 1, which leaves column 2 for the switch.
                Grid.SetColumnSpan(title, 2);
                title.SetBinding(Label.TextProperty, "Title");
                header.Children.Add(title);

                var toggle = new Switch();
                Grid.SetColumn(toggle, 2);
                toggle.SetBinding(Switch.IsToggledProperty, "CurrentValue");
                // The whole header follows ShowTitle, while the switch is shown only when
                // AllBooleanValues is true.
                toggle.SetBinding(VisualElement.IsVisibleProperty, "AllBooleanValues");
                header.Children.Add(toggle);

                layout.Children.Add(header);

                var entries = new ItemsWrap();
                entries.SetBinding(ItemsWrap.ItemsSourceProperty, "Entries");
                entries.SetValue(WrapLayout.ColumnSpacingProperty, 20d);

                // These lookups run inside the factory, so each rendered grouping resolves the
                // three templates again.
                var selector = new MapFilterEntryDataTemplateSelector
                {
                    SpecialDataTemplate = FindDataTemplate("SpecialMapFilterEntryDataTemplate"),
                    RegionFilterDataTemplate = FindDataTemplate("RegionMapFilterEntryDataTemplate"),
                    DefaultDataTemplate = FindDataTemplate("DefaultMapFilterEntryDataTemplate")
                };
                entries.SetValue(ItemsWrap.ItemTemplateProperty, selector);

                layout.Children.Add(entries);
                return layout;
            });
        }

        private DataTemplate FindDataTemplate(string key)
        {
            // A key in the page's resources wins over the same key at application level.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (DataTemplate)value;
            }
            // If the key is in neither dictionary, this indexer throws, and the cast throws if the
            // resource is not a DataTemplate.
            return (DataTemplate)Application.Current.Resources[key];
        }
    }
}
