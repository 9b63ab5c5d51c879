/*
 * Builds the row template for a list of map filter entries, where each row shows an icon, a name
 * and a segmented value selector bound to the row's item. The binding paths use the property names
 * of MapFilterEntry, so any item bound to a row must expose those names.
 */
using GenshinCompanion.Core.Controls;
using GenshinCompanion.Core.Helpers;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;
using Plugin.Segmented.Control;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GenshinCompanion.Core.Pages
{
    public partial class MapPage : MvxContentPage<MapViewModel>
    {
        private static DataTemplate CreateFilterEntryTemplate()
        {
            // The factory lambda runs once for each row that is created, so every row gets its own
            // controls rather than sharing instances.
            return new DataTemplate(() =>
            {
                // The width is fixed at 340; the star third column gets whatever width is left
                // after the two Auto columns size to the icon and the name.
                var grid = new Grid { WidthRequest = 340d };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var icon = new EmbeddedResourceImage();
                Grid.SetColumn(icon, 0);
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

                var valueSelector = new SegmentedControl
                {
                    VerticalOptions = LayoutOptions.Center
                };
                valueSelector.SetValue(SegmentedControl.FontSizeProperty, Device.GetNamedSize(NamedSize.Small, typeof(SegmentedControl)));
                Grid.SetColumn(valueSelector, 2);
                valueSelector.SetBinding(SegmentedControl.ItemsSourceProperty, nameof(MapFilterEntry.TranslatedValues));
                // This binding is TwoWay, so tapping a segment writes that segment's index back
                // into CurrentValueIndex. The index counts positions in TranslatedValues, which is
                // bound just above.
                valueSelector.SetBinding(SegmentedControl.SelectedSegmentProperty, nameof(MapFilterEntry.CurrentValueIndex), BindingMode.TwoWay);
                grid.Children.Add(valueSelector);

                return grid;
            });
        }
    }
}
