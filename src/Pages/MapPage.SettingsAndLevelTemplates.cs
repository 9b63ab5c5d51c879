/*
 * Builds two Xamarin.Forms data templates for the map page. The first makes one row per map filter
 * entry, holding its icon, a tail-truncated name and a switch. The second makes one tinted image
 * per map level. Both bind to the properties of whatever item the template is applied to, and the
 * settings switch also reports each toggle to OnMapSettingsSwitchChanged.
 */
using GenshinCompanion.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using GenshinCompanion.Core.Templates;
using GenshinCompanion.Core.Controls;
using GenshinCompanion.Core.Model.Data;

namespace GenshinCompanion.Core.Pages 
{
    public partial class MapPage : MvxContentPage<MapViewModel>
    {
        /// <summary>
        /// Loads the map settings item template.
        /// </summary>
        /// <returns>The map settings item template.</returns>
        private object LoadMapSettingsItemTemplate()
        {
            // The factory runs once per displayed item, so every row gets its own controls and its
            // own Toggled subscription.
            return new DataTemplate(() => 
            {
                var grid = new SettingsGrid() { WidthRequest = 340 };
                var image = new EmbeddedResourceImage();
                // Columns 0, 1 and 2 hold icon, name and switch in turn.
                Grid.SetColumn(image, 0);
                image.SetBinding(EmbeddedResourceImage.EmbeddedResourcePathProperty, nameof(MapFilterEntry.Icon));
                grid.Children.Add(image);
                var text = new Label() { VerticalOptions = LayoutOptions.Center , FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)), LineBreakMode = LineBreakMode.TailTruncation};
                text.SetBinding(Label.TextProperty, nameof(MapFilterEntry.Name));
                Grid.SetColumn(text, 1);
                grid.Children.Add(text);
                var sel = new Switch() { VerticalOptions = LayoutOptions.Center };
                // Switch.IsToggled binds two-way by default, so flipping the switch writes back to
                // CurrentValue.
                sel.SetBinding(Switch.IsToggledProperty, nameof(MapFilterEntry.CurrentValue));
                sel.Toggled += OnMapSettingsSwitchChanged;
                Grid.SetColumn(sel, 2);
                grid.Children.Add(sel);
                return grid;
            });
        }

        /// <summary>
        /// Loads the map level button item template.
        /// </summary>
        /// <returns>The map level button item template.</returns>
        private object LoadMapLevelButtonItemTemplate()
        {
            return new DataTemplate(() => {
                var image = new TintedImage();
                image.SetBinding(TintedImage.SourceProperty, nameof(MapLevel.Source));
                // The converter turns Selected into the tint color; it is looked up each time a
                // level view is created, so the resource must exist by then.
                image.SetBinding(TintedImage.ForegroundProperty, nameof(MapLevel.Selected), converter: (IValueConverter)Application.Current.Resources["MapLevelColorConverter"]);
                return image;
            });
        }
    }
}
