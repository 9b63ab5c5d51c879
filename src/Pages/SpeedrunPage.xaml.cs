/*
 * Keeps the speedrun page's content and ad banner clear of the device's safe-area insets, and
 * collapses the banner once ads are removed. While the page is visible it listens for device
 * margin changes and app events, and both lead to UpdateSafeAreaMargins, which reads the current
 * insets and settings. Leaving the page detaches both listeners. The view model drives list
 * scrolling through its ScrollToStep event.
 */
using System;

using FFImageLoading.Transformations;

using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GenshinCompanion.Core.Model.Messages;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Core.ViewModels;

namespace GenshinCompanion.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
    public partial class SpeedrunPage : MvxContentPage<SpeedrunViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Null whenever the page is hidden: OnAppearing sets it and OnDisappearing clears it.
        /// </summary>
        private MvxSubscriptionToken _subscriptionToken = null;

        public SpeedrunPage()
        {
            _deviceInfo = Mvx.Resolve<IDeviceInfoService>();
            _messenger = Mvx.Resolve<IMvxMessenger>();
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A strong reference keeps this handler alive whatever happens to the page, so only
            // the unsubscribe in OnDisappearing ends it. The setting is read again because the
            // event alone does not say which way it went.
            _subscriptionToken = _messenger.Subscribe<AppEvent>(e =>
            {
                if (e.Event == AppEvent.OccuredEvent.RemoveAds)
                {
                    if (Mvx.Resolve<IAppSettings>().RemoveAds)
                    {
                        UpdateSafeAreaMargins();
                    }
                }
            }, MvxReference.Strong);

            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            // Applies the margins at once, since the insets or settings may have changed while the
            // page was hidden.
            UpdateSafeAreaMargins();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;

            if (_subscriptionToken != null)
            {
                _messenger.Unsubscribe<AppEvent>(_subscriptionToken);
                _subscriptionToken = null;
            }
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            this.ViewModel.ScrollToStep += (object s, SpeedrunStepWrapperViewModel step) =>
            {
                // Runs the scroll on the main thread, whichever thread raised the event.
                MainThread.BeginInvokeOnMainThread(() => DataListView.FlowScrollTo(step, ScrollToPosition.Center, true));
            };
        }

        protected override bool OnBackButtonPressed()
        {
            // With a run going the back is taken here and the user asked; leaving ends the run.
            if (!ViewModel.RunIsGoing) return base.OnBackButtonPressed();
            // The returned task is discarded. Returning true stops the default back navigation and
            // leaves the decision to the view model.
            _ = ViewModel.ShouldNavigateBack();
            return true;
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        private void UpdateSafeAreaMargins()
        {
            var margins = _deviceInfo.GetDeviceMargins();

            // With ads shown, the banner takes the bottom inset and the content gets none. For
            // example, insets of 10, 34 and 10 for left, bottom and right give the banner a bottom
            // margin of 34 and the content 0.
            if (!Mvx.Resolve<IAppSettings>().RemoveAds)
            {
                AdMobView.Margin = new Thickness(margins.Left, 0, margins.Right, margins.Bottom);
                StartContentStack.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
                RunContentGrid.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
            }
            else
            {
                AdMobView.Margin = new Thickness(0);
                // Zero height and no children free the banner's space, so the bottom inset moves
                // to the content.
                AdMobGrid.HeightRequest = 0;
                AdMobGrid.Children.Clear();
                StartContentStack.Margin = new Thickness(margins.Left, 0, margins.Right, margins.Bottom);
                RunContentGrid.Margin = new Thickness(margins.Left, 0, margins.Right, margins.Bottom);
            }
        }
    }
}
