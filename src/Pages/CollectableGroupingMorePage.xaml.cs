/*
 * Builds the list templates for this tabbed page in code. Group headers use a bold, centered title
 * template, wrapped by GroupFooterTemplateSelector.InCell. Items get a GroupFooterTemplateSelector
 * built from the XAML "RowTemplate" resource and a small, lighter description template.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using GenshinCompanion.Core.Controls;
using GenshinCompanion.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GenshinCompanion.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class CollectableGroupingMorePage : MvxContentPage<CollectableGroupingMoreViewModel>
    {
        public CollectableGroupingMorePage()
        {
            // Must run first: DataListView and the "RowTemplate" resource exist only after the
            // XAML loads, and the indexer below throws if the key is missing.
            InitializeComponent();
            DataListView.GroupHeaderTemplate = GroupFooterTemplateSelector.InCell(CreateTitleTemplate());
            DataListView.ItemTemplate = new GroupFooterTemplateSelector((DataTemplate)Resources["RowTemplate"], CreateDescriptionTemplate());
        }

        private static DataTemplate CreateTitleTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                // The path "." binds to the binding context itself, so the header shows the group
                // object's text.
                label.SetBinding(Label.TextProperty, ".");
                // A dynamic resource, so the colour follows later changes to "TextColor" without
                // rebuilding the cell.
                label.SetDynamicResource(Label.TextColorProperty, "TextColor");

                // Thickness(10, 20) gives 10 on the left and right and 20 on the top and bottom.
                var grid = new Grid { Padding = new Thickness(10, 20) };
                grid.Children.Add(label);
                return grid;
            });
        }

        private static DataTemplate CreateDescriptionTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                label.SetBinding(Label.TextProperty, ".");
                label.SetDynamicResource(Label.TextColorProperty, "LightTextColor");

                var grid = new Grid
                {
                    Padding = Device.RuntimePlatform == Device.iOS
                        ? new Thickness(20, 30, 20, 20)
                        : new Thickness(20)
                };
                grid.Children.Add(label);
                return grid;
            });
        }
    }
}
