/*
 * Builds in code the item template for a list of map entries and finds the value converters it
 * needs. Each row is a two-column grid with a 24×24 embedded-resource icon chosen by the entry's
 * type, next to a bold name and a smaller description. Tapping a row sends that entry to the page
 * view model's selection command. FindConverter looks up a converter by key, first in the page's
 * resources and then in the application's.
 */
using GenshinCompanion.Core.ViewModels;
using GenshinCompanion.Core.Controls;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Presenters.Attributes;
using Xamarin.Forms.Xaml;
using GenshinCompanion.Core.Templates;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Resources;
using GenshinCompanion.Core.Extensions;
using Plugin.Segmented.Control;
using Xamarin.Forms;
using System;

namespace GenshinCompanion.Core.Pages
{
    public partial class MapPage : MvxContentPage<MapViewModel>
    {
        private DataTemplate CreateMapEntryTemplate()
        {
            // The factory runs once for each row the list creates, so every row gets its own grid,
            // labels and gesture recognizer.
            return new DataTemplate( () =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness( 2d, 4d ),
                    ColumnSpacing = 8d
                };

                var tapGesture = new TapGestureRecognizer();
                // The source is the page because the row's binding context is the MapEntry, not
                // the view model; the "." binding passes the whole entry as the command parameter.
                tapGesture.SetBinding( TapGestureRecognizer.CommandProperty, new Binding( "ViewModel.MapEntrySelectedCommand", source: this ) );
                tapGesture.SetBinding( TapGestureRecognizer.CommandParameterProperty, new Binding( "." ) );
                grid.GestureRecognizers.Add( tapGesture );

                // The Auto column takes the icon's width and the Star column takes the rest, so
                // long names and descriptions are cut at the tail.
                grid.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Auto } );
                grid.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Star } );

                var icon = new EmbeddedResourceImage
                {
                    ResolveImageType = true,
                    WidthRequest = 24d,
                    HeightRequest = 24d,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn( icon, 0 );
                icon.SetBinding( EmbeddedResourceImage.EmbeddedResourcePathProperty, nameof( MapEntry.Type ) );
                // The resource assembly is the same for every row, so it is set directly rather
                // than bound.
                icon.SetValue( EmbeddedResourceImage.ResourceAssemblyTypeProperty, typeof( ResourceAccess ) );
                grid.Children.Add( icon );

                var textStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0d,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn( textStack, 1 );

                var nameLabel = new Label
                {
                    FontSize = 14d,
                    FontAttributes = FontAttributes.Bold,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                nameLabel.SetBinding( Label.TextProperty, nameof( MapEntry.Name ) );
                textStack.Children.Add( nameLabel );

                var descriptionLabel = new Label
                {
                    FontSize = 10d,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                descriptionLabel.SetBinding( Label.TextProperty, nameof( MapEntry.Description ) );
                // The converter lookup runs for each created row; if the key is not found, the
                // binding gets no converter.
                descriptionLabel.SetBinding( VisualElement.IsVisibleProperty,
                    new Binding( nameof( MapEntry.Description ), converter: FindConverter( "EmptyToVisibilityConverter" ) ) );
                textStack.Children.Add( descriptionLabel );

                grid.Children.Add( textStack );

                return grid;
            } );
        }

        private IValueConverter FindConverter( string key )
        {
            // Page resources are searched first, so a page entry hides an application entry with
            // the same key. A value that is not an IValueConverter returns null here without
            // checking the application resources.
            if( Resources != null && Resources.TryGetValue( key, out var value ) )
            {
                return value as IValueConverter;
            }

            if( Application.Current?.Resources != null && Application.Current.Resources.TryGetValue( key, out value ) )
            {
                return value as IValueConverter;
            }

            // Null is returned when neither dictionary holds the key.
            return null;
        }
    }
}
