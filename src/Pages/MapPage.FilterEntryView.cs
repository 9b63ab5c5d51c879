/*
 * Builds a one-row layout for a single map filter entry, with an icon, a name and a value picker
 * side by side. Each control is bound by property name only, so the view shows whichever
 * MapFilterEntry is set as its binding context. The picker's selection is bound both ways, so a
 * choice made in it updates the entry.
 */
namespace GenshinCompanion.Core.Pages
{
    using MvvmCross.Forms.Presenters.Attributes;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using MvvmCross.Forms.Views;
    using GenshinCompanion.Core.Controls;
    using GenshinCompanion.Core.Model.Data;
    using GenshinCompanion.Core.ViewModels;

    public partial class MapPage : MvxContentPage<MapViewModel>
    {
        private static View CreateFilterEntryView()
        {
            var grid = new Grid { WidthRequest = 340d };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // The icon and name columns size to their content, and the picker's star column takes
            // whatever remains of the 340-unit width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var icon = new EmbeddedResourceImage();
            Grid.SetColumn(icon, 0);
            // The entry's Icon value is used as an embedded resource path rather than a file or
            // URL.
            icon.SetBinding(EmbeddedResourceImage.EmbeddedResourcePathProperty, nameof(MapFilterEntry.Icon));
            grid.Children.Add(icon);

            var nameLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(nameLabel, 1);
            nameLabel.SetBinding(Label.TextProperty, nameof(MapFilterEntry.Name));
            grid.Children.Add(nameLabel);

            var valuePicker = new AlignedPicker
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker)),
                VerticalOptions = LayoutOptions.Center
            };
            valuePicker.TextAlignment = TextAlignment.Center;
            Grid.SetColumn(valuePicker, 2);
            valuePicker.SetBinding(Picker.ItemsSourceProperty, nameof(MapFilterEntry.TranslatedValues));
            // The two-way binding writes the user's chosen position back as CurrentValueIndex, an
            // index into TranslatedValues.
            valuePicker.SetBinding(Picker.SelectedIndexProperty, nameof(MapFilterEntry.CurrentValueIndex), BindingMode.TwoWay);
            grid.Children.Add(valuePicker);

            return grid;
        }
    }
}
