/*
 * Builds in code the row template for map search results. Each row is a two-row grid with a type
 * icon spanning both rows, a bold name on top and a small description below. Tapping a row sends
 * the tapped item to the page's SelectSearchResultCommand. The icon's converter is looked up
 * through FindStaticResource, which checks page resources before application resources.
 */
using GenshinCompanion.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System.ComponentModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GenshinCompanion.Resources;
using GenshinCompanion.Core.Controls;

namespace GenshinCompanion.Core.Pages
{
    public partial class MapPage : MvxContentPage<MapViewModel>
    {
        private DataTemplate CreateSearchResultTemplate()
        {
            // The factory runs for each row created, so every row gets its own grid, gesture and
            // views.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(8),
                    RowSpacing = 0,
                    ColumnSpacing = 12
                };

                var tapGesture = new TapGestureRecognizer();
                // The row's BindingContext is the result item, not the view model, so the command
                // is reached through SearchResultGrid's BindingContext.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SelectSearchResultCommand", source: SearchResultGrid));
                // "." binds the whole result item as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tapGesture);

                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // The icon column sizes to the icon and the text column takes the rest, so long
                // text is cut at the row's edge.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var typeImage = new EmbeddedResourceImage();
                Grid.SetRow(typeImage, 0);
                Grid.SetColumn(typeImage, 0);
                Grid.SetRowSpan(typeImage, 2);
                // The converter gets the whole entry and gives the icon path. It is looked up each
                // time a row is built.
                typeImage.SetBinding(EmbeddedResourceImage.EmbeddedResourcePathProperty,
                    new Binding(".", converter: (IValueConverter)FindStaticResource("MapEntryToEmbeddedResourceTypePathConverter")));
                typeImage.ResolveImageType = true;
                typeImage.WidthRequest = 32;
                typeImage.HeightRequest = 32;
                typeImage.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(typeImage);

                var nameLabel = new Label();
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, new Binding("DisplayName"));
                nameLabel.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
                nameLabel.FontAttributes = FontAttributes.Bold;
                nameLabel.LineBreakMode = LineBreakMode.TailTruncation;
                nameLabel.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(nameLabel);

                var descriptionLabel = new Label();
                Grid.SetRow(descriptionLabel, 1);
                Grid.SetColumn(descriptionLabel, 1);
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                descriptionLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                // A dynamic resource lets the colour follow later changes to "LightTextColor".
                descriptionLabel.SetDynamicResource(Label.TextColorProperty, "LightTextColor");
                descriptionLabel.LineBreakMode = LineBreakMode.TailTruncation;
                grid.Children.Add(descriptionLabel);

                return grid;
            });
        }

        private object FindStaticResource(string key)
        {
            // Page resources are checked first, so the page can override an application-level key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            // This gives null when there is no current application or it has no resources.
            return Application.Current?.Resources?[key];
        }
    }
}
