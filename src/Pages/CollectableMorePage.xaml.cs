/*
 * A tabbed page for the collectables view model, shown without a navigation wrapper. After the
 * XAML loads, the constructor gives the list a heading template for its header and a small-text
 * template for its footer. Both templates wrap one label in a padded grid and show the header or
 * footer value itself as the text.
 */
namespace GenshinCompanion.Core.Pages
{
    using MvvmCross.Forms.Presenters.Attributes;
    using MvvmCross.Forms.Views;
    using Xamarin.Forms;
    using GenshinCompanion.Core.ViewModels;

    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class CollectableMorePage : MvxContentPage<CollectableMoreViewModel>
    {
        public CollectableMorePage()
        {
            // This must run first, because DataListView is created by the XAML and would still be
            // null before it.
            InitializeComponent();
            DataListView.HeaderTemplate = TitleItemTemplate;
            DataListView.FooterTemplate = DescriptionItemTemplate;
        }

        /// <summary>
        /// Template showing an item as a bold, centred heading.
        /// </summary>
        private static DataTemplate TitleItemTemplate => new DataTemplate(() =>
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
            // Binding to "." uses the header value itself as the text.
            label.SetBinding(Label.TextProperty, ".");
            // A dynamic resource makes the label follow later changes to TextColor.
            label.SetDynamicResource(Label.TextColorProperty, "TextColor");

            grid.Children.Add(label);
            return grid;
        });

        /// <summary>
        /// Template showing an item as small, centred descriptive text.
        /// </summary>
        private static DataTemplate DescriptionItemTemplate => new DataTemplate(() =>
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
            // The colour comes from LightTextColor rather than TextColor.
            label.SetDynamicResource(Label.TextColorProperty, "LightTextColor");

            grid.Children.Add(label);
            return grid;
        });
    }
}
