/*
 * Builds the purchase page in code: a restore button, unlock and tip product lists, a sponsor
 * form, and a loading or message overlay.
 */
using GenshinCompanion.Core.Controls;
using GenshinCompanion.Core.Extensions;
using GenshinCompanion.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GenshinCompanion.Core.Pages
{
    public partial class InAppPurchasingPage : MvvmCross.Forms.Views.MvxContentPage<InAppPurchasingViewModel>
    {
        private Grid ContentGrid;
        private CheckBox SponsorCheckbox;

        private void InitializeComponent()
        {
            Title = (string)new TranslateExtension { Text = "InAppPurchasingPage_Title" }.ProvideValue(null);
            SetDynamicResource(BackgroundColorProperty, "DarkBackgroundColor");

            ContentGrid = new Grid
            {
                Margin = new Thickness(10, 15),
                RowSpacing = 15
            };
            // The rows' buy buttons find the page's PurchaseCommand through this name.
            Xamarin.Forms.Internals.INameScope nameScope = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName(nameof(ContentGrid), ContentGrid);
            for (var row = 0; row < 6; row++)
            {
                ContentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            var restoreButton = new Button
            {
                Text = (string)new TranslateExtension { Text = "InAppPurchasingPage_Button_Restore" }.ProvideValue(null),
                Margin = new Thickness(10, 5)
            };
            restoreButton.SetBinding(Button.CommandProperty, nameof(InAppPurchasingViewModel.RestoreCommand));
            restoreButton.SetBinding(IsEnabledProperty, nameof(InAppPurchasingViewModel.AllowExecution));
            restoreButton.SetBinding(IsVisibleProperty, nameof(InAppPurchasingViewModel.ContainsUnlockProducts));
            Grid.SetRow(restoreButton, 0);
            ContentGrid.Children.Add(restoreButton);

            var unlockProductsLabel = new Label
            {
                Text = (string)new TranslateExtension { Text = "InAppPurchasingPage_Label_UnlockProducts" }.ProvideValue(null),
                FontSize = 21,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(10, 0)
            };
            unlockProductsLabel.SetBinding(IsVisibleProperty, nameof(InAppPurchasingViewModel.ContainsUnlockProducts));
            Grid.SetRow(unlockProductsLabel, 1);
            ContentGrid.Children.Add(unlockProductsLabel);

            var unlockProductsStack = new ItemsStack
            {
                Margin = new Thickness(0, -15, 0, 5)
            };
            unlockProductsStack.SetBinding(ItemsStack.ItemsSourceProperty, nameof(InAppPurchasingViewModel.UnlockProducts));
            unlockProductsStack.SetBinding(IsVisibleProperty, nameof(InAppPurchasingViewModel.ContainsUnlockProducts));
            unlockProductsStack.SetValue(StackLayout.OrientationProperty, StackOrientation.Vertical);
            unlockProductsStack.SetValue(ItemsStack.ItemTemplateProperty, new DataTemplate(new ProductTemplate { root = this, parentValues = new object[] { this } }.LoadDataTemplate));
            Grid.SetRow(unlockProductsStack, 2);
            ContentGrid.Children.Add(unlockProductsStack);

            var tipProductsLabel = new Label
            {
                Text = (string)new TranslateExtension { Text = "InAppPurchasingPage_Label_TipProducts" }.ProvideValue(null),
                FontSize = 21,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(10, 0)
            };
            tipProductsLabel.SetBinding(IsVisibleProperty, nameof(InAppPurchasingViewModel.ContainsTipProducts));
            Grid.SetRow(tipProductsLabel, 3);
            ContentGrid.Children.Add(tipProductsLabel);

            var sponsorStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Margin = new Thickness(0, -10, 0, 5)
            };
            sponsorStack.SetBinding(IsVisibleProperty, nameof(InAppPurchasingViewModel.ContainsTipProducts));
            Grid.SetRow(sponsorStack, 4);

            var sponsorCheckboxStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = Device.RuntimePlatform == Device.iOS ? -8d : 0d
            };

            SponsorCheckbox = new CheckBox
            {
                VerticalOptions = LayoutOptions.Center
            };
            SponsorCheckbox.SetBinding(CheckBox.IsCheckedProperty, nameof(InAppPurchasingViewModel.ListAsSponsor));
            sponsorCheckboxStack.Children.Add(SponsorCheckbox);

            var sponsorCheckboxLabel = new Label
            {
                Text = (string)new TranslateExtension { Text = "InAppPurchasingPage_Label_SponsorCheckbox" }.ProvideValue(null),
                FontSize = 14,
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.Center
            };
            var sponsorCheckboxTap = new TapGestureRecognizer
            {
                CommandParameter = SponsorCheckbox
            };
            sponsorCheckboxTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(InAppPurchasingViewModel.ToggleCheckboxCommand));
            sponsorCheckboxLabel.GestureRecognizers.Add(sponsorCheckboxTap);
            sponsorCheckboxStack.Children.Add(sponsorCheckboxLabel);
            sponsorStack.Children.Add(sponsorCheckboxStack);

            sponsorStack.Children.Add(new Label
            {
                Text = (string)new TranslateExtension { Text = "InAppPurchasingPage_Label_Name" }.ProvideValue(null),
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(4, 4, 4, 0)
            });

            var nameEntry = new Entry();
            nameEntry.SetBinding(Entry.TextProperty, nameof(InAppPurchasingViewModel.Name));
            sponsorStack.Children.Add(nameEntry);

            sponsorStack.Children.Add(new Label
            {
                Text = (string)new TranslateExtension { Text = "InAppPurchasingPage_Label_Mail" }.ProvideValue(null),
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(4, 8, 4, 0)
            });

            var mailEntry = new Entry
            {
                Keyboard = Keyboard.Email
            };
            mailEntry.SetBinding(Entry.TextProperty, nameof(InAppPurchasingViewModel.Mail));
            sponsorStack.Children.Add(mailEntry);

            sponsorStack.Children.Add(new Label
            {
                Text = (string)new TranslateExtension { Text = "InAppPurchasingPage_Label_SponsorFooter" }.ProvideValue(null),
                FontSize = 10,
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = new Thickness(10, 5, 10, 0)
            });
            ContentGrid.Children.Add(sponsorStack);

            var tipProductsStack = new ItemsStack
            {
                Margin = new Thickness(0, -15, 0, 20)
            };
            tipProductsStack.SetBinding(ItemsStack.ItemsSourceProperty, nameof(InAppPurchasingViewModel.TipProducts));
            tipProductsStack.SetBinding(IsVisibleProperty, nameof(InAppPurchasingViewModel.ContainsTipProducts));
            tipProductsStack.SetValue(StackLayout.OrientationProperty, StackOrientation.Vertical);
            tipProductsStack.SetValue(ItemsStack.ItemTemplateProperty, new DataTemplate(new ProductTemplate { root = this, parentValues = new object[] { this } }.LoadDataTemplate));
            Grid.SetRow(tipProductsStack, 5);
            ContentGrid.Children.Add(tipProductsStack);

            var rootGrid = new Grid();
            rootGrid.Children.Add(new ScrollView { Content = ContentGrid });

            var infoBackground = new BoxView
            {
                BackgroundColor = new Color(0, 0, 0, 0.3764705955982208),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            infoBackground.SetBinding(IsVisibleProperty, nameof(InAppPurchasingViewModel.ShowInfoBackground));
            rootGrid.Children.Add(infoBackground);

            var infoStack = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center
            };
            infoStack.SetBinding(IsVisibleProperty, nameof(InAppPurchasingViewModel.ShowInfoBackground));

            var loadingIndicator = new ActivityIndicator
            {
                Color = Color.White,
                Margin = new Thickness(10),
                HorizontalOptions = LayoutOptions.Center
            };
            loadingIndicator.SetBinding(IsVisibleProperty, nameof(InAppPurchasingViewModel.ShowLoading));
            loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(InAppPurchasingViewModel.ShowLoading));
            infoStack.Children.Add(loadingIndicator);

            var messageLabel = new Label
            {
                TextColor = Color.White,
                Margin = new Thickness(10),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            messageLabel.SetBinding(Label.TextProperty, nameof(InAppPurchasingViewModel.Message));
            messageLabel.SetBinding(IsVisibleProperty, nameof(InAppPurchasingViewModel.ShowMessage));
            infoStack.Children.Add(messageLabel);
            rootGrid.Children.Add(infoStack);

            Content = rootGrid;
        }
    }
}
