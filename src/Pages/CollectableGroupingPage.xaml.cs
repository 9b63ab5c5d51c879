/*
 * Builds the list templates for a tabbed page bound to CollectableGroupingViewModel, setting group
 * headers and item rows in code once the XAML has loaded. Group headers are a bold centred label
 * wrapped by GroupFooterTemplateSelector.InCell. Rows come from the RowTemplate resource and are
 * handed, together with a small grey footer template, to GroupFooterTemplateSelector.
 */
using DLToolkit.Forms.Controls;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using GenshinCompanion.Core.Controls;
using GenshinCompanion.Core.Extensions;
using GenshinCompanion.Core.ViewModels;
using GenshinCompanion.Resources;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GenshinCompanion.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxTabbedPagePresentation(Position = TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class CollectableGroupingPage : MvvmCross.Forms.Views.MvxContentPage<CollectableGroupingViewModel>
    {
        public CollectableGroupingPage()
        {
            // Must run first: it creates DataListView and loads Resources, which the next two
            // lines read.
            InitializeComponent();
            DataListView.GroupHeaderTemplate = GroupFooterTemplateSelector.InCell(CreateGroupHeaderTemplate());
            // The indexer and cast throw at runtime if RowTemplate is missing from the page
            // resources or is not a DataTemplate.
            DataListView.ItemTemplate = new GroupFooterTemplateSelector((DataTemplate)Resources["RowTemplate"], CreateGroupFooterTemplate());
        }

        private static DataTemplate CreateGroupHeaderTemplate()
        {
            // The factory runs for each header cell created, so every header gets its own grid and
            // label.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(10, 20)
                };

                var label = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                // Path "." binds to the cell's binding context itself rather than to a property of
                // it.
                label.SetBinding(Label.TextProperty, ".");
                // A dynamic resource follows later changes to TextColor, such as a theme switch,
                // which a fixed colour would not.
                label.SetDynamicResource(Label.TextColorProperty, "TextColor");

                grid.Children.Add(label);
                return grid;
            });
        }

        private static DataTemplate CreateGroupFooterTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = Device.RuntimePlatform == Device.iOS
                        ? new Thickness(20, 30, 20, 20)
                        : new Thickness(20)
                };

                var label = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                label.SetBinding(Label.TextProperty, ".");
                label.SetDynamicResource(Label.TextColorProperty, "LightTextColor");

                grid.Children.Add(label);
                return grid;
            });
        }
    }
}
