/*
 * Gives the collectable tab page its list's header and footer, built in code rather than in XAML.
 * The header shows bold centred text in the "TextColor" resource, and the footer shows small
 * centred text in "LightTextColor".
 */
using Xamarin.Forms;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using GenshinCompanion.Core.ViewModels;

namespace GenshinCompanion.Core.Pages
{
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class CollectablePage : MvxContentPage<CollectableViewModel>
    {
        public CollectablePage()
        {
            InitializeComponent();
            // This has to follow InitializeComponent, because DataListView is only created when
            // the XAML loads.
            DataListView.HeaderTemplate = CreateTitleItemTemplate();
            DataListView.FooterTemplate = CreateDescriptionItemTemplate();
        }

        private static DataTemplate CreateTitleItemTemplate()
        {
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
                // The "." path binds the text to the whole binding context the template receives,
                // not to one of its properties.
                label.SetBinding(Label.TextProperty, ".");
                // A dynamic resource, unlike a one-time lookup, picks up later changes to the
                // "TextColor" entry.
                label.SetDynamicResource(Label.TextColorProperty, "TextColor");

                grid.Children.Add(label);
                return grid;
            });
        }

        private static DataTemplate CreateDescriptionItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // On iOS the footer gets 30 units of top padding; on other platforms it gets 20 on
                // every side.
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
