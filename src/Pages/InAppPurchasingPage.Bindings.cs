/*
 * Builds the purchase page's controls in code and binds each one by property name to the page's
 * view model, so visibility, enabled state, text and commands follow that model. ApplyBindings
 * creates and wires the controls, nests them into a content stack and two overlay containers, and
 * then adds these to ContentGrid. ContentGrid and SponsorCheckbox must already be set when it
 * runs, because both are used directly.
 */
using MvvmCross.Forms.Views;
using GenshinCompanion.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;

namespace GenshinCompanion.Core.Pages
{
    public partial class InAppPurchasingPage : MvxContentPage<InAppPurchasingViewModel>
    {
        private void ApplyBindings()
        {
            var restoreButton = new Button();
            restoreButton.SetBinding(Button.CommandProperty, nameof(InAppPurchasingViewModel.RestoreCommand));
            // IsEnabled is bound to AllowExecution separately from the command, so the button is
            // disabled whenever AllowExecution is false.
            restoreButton.SetBinding(VisualElement.IsEnabledProperty, nameof(InAppPurchasingViewModel.AllowExecution));

            var requiredMessageLabel = new Label();
            // This label, the unlock header and the unlock sentiment stack all bind to
            // ContainsUnlockProducts, so the whole unlock section appears or hides together.
            requiredMessageLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(InAppPurchasingViewModel.ContainsUnlockProducts));

            var unlockHeaderLabel = new Label();
            unlockHeaderLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(InAppPurchasingViewModel.ContainsUnlockProducts));

            var unlockProductStackView = new StackLayout();
            // Through BindableLayout, each item in UnlockProducts becomes a child of this stack.
            // TipProducts fills the tip stack below in the same way.
            unlockProductStackView.SetBinding(BindableLayout.ItemsSourceProperty, nameof(InAppPurchasingViewModel.UnlockProducts));

            var unlockSentimentStackLayout = new StackLayout();
            unlockSentimentStackLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(InAppPurchasingViewModel.ContainsUnlockProducts));

            var supportedLabel = new Label();
            supportedLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(InAppPurchasingViewModel.ContainsTipProducts));

            var sponsorStackLayout = new StackLayout();
            sponsorStackLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(InAppPurchasingViewModel.ContainsTipProducts));

            // TwoWay means a tap on the box writes ListAsSponsor, and a change to ListAsSponsor in
            // the model ticks or clears the box.
            SponsorCheckbox.SetBinding(CheckBox.IsCheckedProperty, nameof(InAppPurchasingViewModel.ListAsSponsor), BindingMode.TwoWay);

            // The checkbox itself is the command parameter, so ToggleCheckboxCommand receives the
            // control that a tap anywhere on the sponsor stack should toggle.
            var sponsorTapGesture = new TapGestureRecognizer { CommandParameter = SponsorCheckbox };
            sponsorTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, nameof(InAppPurchasingViewModel.ToggleCheckboxCommand));
            sponsorStackLayout.GestureRecognizers.Add(sponsorTapGesture);

            var nameTextfield = new Entry();
            // TwoWay pushes typed text into Name. Mail is bound the same way just below.
            nameTextfield.SetBinding(Entry.TextProperty, nameof(InAppPurchasingViewModel.Name), BindingMode.TwoWay);

            var mailTextfield = new Entry();
            mailTextfield.SetBinding(Entry.TextProperty, nameof(InAppPurchasingViewModel.Mail), BindingMode.TwoWay);

            // SponsorCheckbox is placed inside the sponsor stack, so it is hidden together with it
            // when ContainsTipProducts is false.
            sponsorStackLayout.Children.Add(SponsorCheckbox);
            sponsorStackLayout.Children.Add(nameTextfield);
            sponsorStackLayout.Children.Add(mailTextfield);

            var tipProductStackView = new StackLayout();
            tipProductStackView.SetBinding(BindableLayout.ItemsSourceProperty, nameof(InAppPurchasingViewModel.TipProducts));

            var tipSentimentStackLayout = new StackLayout();
            tipSentimentStackLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(InAppPurchasingViewModel.ContainsTipProducts));

            var infoOverlayContainer = new StackLayout();
            infoOverlayContainer.SetBinding(VisualElement.IsVisibleProperty, nameof(InAppPurchasingViewModel.ShowInfoBackground));

            var infoBoxview = new BoxView();
            infoBoxview.SetBinding(VisualElement.IsVisibleProperty, nameof(InAppPurchasingViewModel.ShowInfoBackground));

            var loadingOverlayContainer = new StackLayout();
            loadingOverlayContainer.SetBinding(VisualElement.IsVisibleProperty, nameof(InAppPurchasingViewModel.ShowLoading), BindingMode.TwoWay);

            var loadingBoxview = new StackLayout();
            loadingBoxview.SetBinding(VisualElement.IsVisibleProperty, nameof(InAppPurchasingViewModel.ShowLoading), BindingMode.TwoWay);

            var progressText = new Label();
            progressText.SetBinding(Label.TextProperty, nameof(InAppPurchasingViewModel.Message), BindingMode.TwoWay);
            // The label sits inside loadingBoxview, so it shows only when ShowLoading and
            // ShowMessage are both true.
            progressText.SetBinding(VisualElement.IsVisibleProperty, nameof(InAppPurchasingViewModel.ShowMessage));

            loadingBoxview.Children.Add(progressText);
            loadingOverlayContainer.Children.Add(loadingBoxview);

            var contentStack = new StackLayout();
            contentStack.Children.Add(restoreButton);
            contentStack.Children.Add(requiredMessageLabel);
            contentStack.Children.Add(unlockHeaderLabel);
            contentStack.Children.Add(unlockProductStackView);
            contentStack.Children.Add(unlockSentimentStackLayout);
            contentStack.Children.Add(supportedLabel);
            contentStack.Children.Add(sponsorStackLayout);
            contentStack.Children.Add(tipProductStackView);
            contentStack.Children.Add(tipSentimentStackLayout);

            // None of these children is given a row or column, so all four share the grid's first
            // cell. Later children draw on top, so the loading overlay covers the info overlay,
            // and both cover the content.
            ContentGrid.Children.Add(contentStack);
            ContentGrid.Children.Add(infoOverlayContainer);
            ContentGrid.Children.Add(infoBoxview);
            ContentGrid.Children.Add(loadingOverlayContainer);
        }
    }
}
