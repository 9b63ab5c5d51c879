/*
 * Code-behind for the map page. OnPageAppearing attaches handlers to the view model, the map
 * control, the device-margin service, the report service and the messenger, and OnPageDisappearing
 * detaches each of them. In between, the page reacts to those events by recomputing safe-area
 * margins, resizing the map-level column and syncing the zoom slider with the map zoom, using two
 * flags so neither side echoes the other. The page also fans six user-marker buttons out of a
 * single toggle button, with a timed auto-hide. It fades popup close buttons as their content
 * scrolls.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GenshinCompanion.Core.Controls;
using GenshinCompanion.Core.Model.Messages;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Core.ViewModels;
using DLToolkit.Forms.Controls;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.InAppBilling;
using Map = Mapsui.Map;
using MapControl = Mapsui.UI.Forms.MapControl;
using static GenshinCompanion.Core.Constants.Animations;

namespace GenshinCompanion.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
    public partial class MapPage : MvxContentPage<MapViewModel>
    {
        /// <summary>
        /// Six placement buttons in left-to-right order. A button's index fixes its slot across
        /// ControlGrid, and the array length sets the slot width.
        /// </summary>
        private readonly ImageButton[] _userMarkerButtons;
        private readonly IDeviceInfoService _deviceInfo;
        private readonly IMvxMessenger _messenger;

        /// <summary>
        /// Kept so OnPageDisappearing can unsubscribe; it is nulled afterwards, so a second
        /// disappearing skips the unsubscribe.
        /// </summary>
        private MvxSubscriptionToken _subscriptionToken;

        /// <summary>
        /// Tells a running auto-hide loop to stop. It is cleared only after a show has finished
        /// laying out its buttons.
        /// </summary>
        private bool _cancelHideUserMarkerButton;
        /// <summary>
        /// Generation counter. Each show increments it and its loop captures the value, so an older
        /// loop sees a mismatch and quits instead of hiding buttons that a newer show brought up.
        /// </summary>
        private int _hideUserMarkerButtonLoop;

        /// <summary>
        /// Static, so it is shared by every MapPage instance; the show, marker-click and relayout
        /// handlers each run under it.
        /// </summary>
        private static readonly object ButtonToggleLock = new object();

        public MapPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

            InitializeComponent();

            // XAML can't call the template factories: their templates go into the page's resources,
            // where the XAML (as dynamic resources) and the filter grouping template find them.
            Resources["DefaultMapFilterEntryDataTemplate"] = CreateFilterEntryTemplate();
            Resources["RegionMapFilterEntryDataTemplate"] = new DataTemplate(CreateFilterEntryView);
            Resources["SpecialMapFilterEntryDataTemplate"] = LoadMapSettingsItemTemplate();
            Resources["MapLevelButtonItemTemplate"] = LoadMapLevelButtonItemTemplate();
            Resources["SearchResultTemplate"] = CreateSearchResultTemplate();
            Resources["MapEntryTemplate"] = CreateMapEntryTemplate();
            Resources["FilterGroupingTemplate"] = CreateFilterGroupingTemplate();

            _userMarkerButtons = new[]
            {
                FirstUserMarkerButton,
                SecondUserMarkerButton,
                ThirdUserMarkerButton,
                FourthUserMarkerButton,
                FifthUserMarkerButton,
                SixthUserMarkerButton
            };
        }

        private void OnPageAppearing(object sender, EventArgs args)
        {
            // Any exception is swallowed. Handlers attached before the failure stay attached, and
            // the steps after it are skipped for this appearance.
            try
            {
                // Raised during setup so that slider changes caused by registering map events are
                // not sent back to the map as zoom requests. The finally clears it even when setup
                // fails.
                _changeByMap = true;
                // A strong reference keeps the handler alive until OnPageDisappearing unsubscribes
                // it. On a RemoveAds event, margins are recomputed only if the setting is now on,
                // which collapses the ad area.
                _subscriptionToken = _messenger.Subscribe<AppEvent>(e =>
                    {
                        if (e.Event == AppEvent.OccuredEvent.RemoveAds && Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
                            UpdateSafeAreaMargins();
                    },
                    MvxReference.Strong);

                _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;

                var appSettings = Mvx.IoCProvider.Resolve<IAppSettings>();
                // Gesture behaviour is read from settings on every appearance, so a setting
                // changed elsewhere applies the next time the page appears.
                MapsuiMap.RegisterEvents(appSettings.MapInteraction, appSettings.AddUserMarkerAction);

                ViewModel.NavigateToMapPosition += OnNavigateToMapPosition;
                ViewModel.UpdateLayerForType += OnUpdateLayerForType;

                ViewModel.PropertyChanged += OnViewModelPropertyChanged;
                Mvx.IoCProvider.Resolve<IReportMessageService>().ReportReceived += MessageService_ReportReceived;

                ShowUserMarkersButton.IsVisible = ViewModel.ShowAddUserMarker;

                UpdateSafeAreaMargins();
                SetMapLevelSize();
            }
            catch (Exception)
            {
                // ignored
            }
            finally
            {
                _changeByMap = false;
            }
        }

        private void OnPageDisappearing(object sender, EventArgs e)
        {
            try
            {
                // Mirrors OnPageAppearing, so repeated appear/disappear cycles do not stack
                // duplicate handlers.
                _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;

                ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
                Mvx.IoCProvider.Resolve<IReportMessageService>().ReportReceived -= MessageService_ReportReceived;
                ViewModel.UpdateLayerForType -= OnUpdateLayerForType;
                ViewModel.NavigateToMapPosition -= OnNavigateToMapPosition;

                MapsuiMap.UnregisterEvents();

                if (_subscriptionToken != null)
                {
                    _messenger.Unsubscribe<AppEvent>(_subscriptionToken);
                    _subscriptionToken = null;
                }

            }
            catch (Exception)
            {
            }
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        /// <summary>Shows on the map the entries the filter set selects.</summary>
        private void FilterEntries(Dictionary<string, int> filterSet)
        {
            ViewModel.ShowFilterSet(filterSet);
        }

        private void OnUpdateLayerForType(object sender, string type)
        {
            MapsuiMap.UpdateSingleLayer(type);
        }

        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the map-level properties trigger a relayout; every other property change is
            // ignored.
            switch (e.PropertyName)
            {
                case nameof(MapViewModel.MapLevels):
                case nameof(MapViewModel.ShowMapLevel):
                case nameof(MapViewModel.ShowMapLevelButtons):
                case nameof(MapViewModel.ShowMapLevelIcon):
                    SetMapLevelSize();
                    break;
            }
        }



        private void UpdateSafeAreaMargins()
        {
            var margins = _deviceInfo.GetDeviceMargins();

            // With ads, the bottom safe inset goes to the ad view below the controls, so the
            // controls and popups keep fixed bottoms. Without ads, the ad grid is collapsed to
            // height 0 and emptied, and the inset moves to them instead: a bottom margin of 34
            // gives ControlGrid a bottom of 49 and each popup a bottom of 54.
            if (Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds == false)
            {
                AdMobView.Margin = new Thickness(margins.Left, 0, margins.Right, margins.Bottom);
                ControlGrid.Margin = new Thickness(15 + margins.Left, 0, 15 + margins.Right, 15);
                SearchResultGrid.Margin = new Thickness(margins.Left + 10, 0, margins.Right + 10, 15);
                PopupFrame.Margin = new Thickness(20 + margins.Left, 20, 20 + margins.Right, 20);
                SelectionPopupFrame.Margin = new Thickness(20 + margins.Left, 20, 20 + margins.Right, 20);
                FilterPopupFrame.Margin = new Thickness(20 + margins.Left, 20, 20 + margins.Right, 20);
            }
            else
            {
                AdMobView.Margin = new Thickness(0);

                AdMobGrid.HeightRequest = 0;
                AdMobGrid.Children.Clear();

                ControlGrid.Margin = new Thickness(15 + margins.Left, 0, 15 + margins.Right, 15 + margins.Bottom);
                SearchResultGrid.Margin = new Thickness(margins.Left + 10, 0, margins.Right + 10, margins.Bottom + 15);
                PopupFrame.Margin = new Thickness(20 + margins.Left, 20, 20 + margins.Right, 20 + margins.Bottom);
                SelectionPopupFrame.Margin = new Thickness(20 + margins.Left, 20, 20 + margins.Right, 20 + margins.Bottom);
                FilterPopupFrame.Margin = new Thickness(20 + margins.Left, 20, 20 + margins.Right, 20 + margins.Bottom);
            }
        }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            // The filter popup is widened to 720 only when it fits beside its own horizontal
            // margins. With margins of 20 and 20, a width of 800 exceeds 760 and gives 720, while
            // 700 gives 360.
            if (Width > 720 + FilterPopupFrame.Margin.Left + FilterPopupFrame.Margin.Right)
                FilterPopupFrame.WidthRequest = 720;
            else
                FilterPopupFrame.WidthRequest = 360;
        }

        private async void SetMapLevelSize()
        {
            // Each call waits 200 ms before reading child heights. Calls made in quick succession
            // each run their own delayed update.
            await Task.Delay(200);
            var combinedStackHeight = 64.0;
            if (ViewModel.ShowMapLevelIcon)
            {
                MapLevelStack.Margin = ViewModel.ShowMapLevelButtons ? new Thickness(0, 15) : new Thickness(0);

                // Sums each child's height and vertical margins, adds spacing for n−1 gaps and the
                // stack's own margins. Two 48-high children with spacing 10 and margins 15/15 give
                // 96+10+30 = 136.
                combinedStackHeight = MapLevelStack.Children.Sum(c => c.Height + c.Margin.Top + c.Margin.Bottom)
                                      + MapLevelStack.Spacing * (MapLevelStack.Children.Count - 1)
                                      + MapLevelStack.Margin.Top + MapLevelStack.Margin.Bottom;
                // Keeps a 64 minimum, which also covers an empty stack, where the −1 gap count
                // would make the sum negative. When the icon is hidden, the height stays at 64.
                combinedStackHeight = Math.Max(combinedStackHeight, 64);
            }

            MapLevelGrid.HorizontalOptions = ViewModel.MapLevelOrientationRight ? LayoutOptions.End : LayoutOptions.Start;
            MapLevelGrid.HeightRequest = combinedStackHeight;
        }

        private void OnNavigateToMapPosition(object sender, double longitude, double latitude, double? resolution)
        {
            MapsuiMap.NavigateToPoint(longitude, latitude, resolution);
        }


        /// <summary>
        /// These two flags break the loop in which slider movement zooms the map, the map reports
        /// its zoom, and that report sets the slider again.
        /// </summary>
        private bool _changeBySlider;
        private bool _changeByMap;

        private void OnZoomSliderValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (sender is Slider slider)
            {
                // Skipped while the map is writing the slider, so a map-driven value is not sent
                // back as a new zoom.
                if (_changeByMap == false)
                {
                    try
                    {
                        _changeBySlider = true;
                        MapsuiMap.ZoomToPercentage(slider.Value);
                    }
                    finally
                    {
                        _changeBySlider = false;
                    }
                }
            }
        }

        private void OnMapZoomChanged(object sender, double zoom)
        {
            // _changeBySlider is set only synchronously around ZoomToPercentage, so only zoom
            // events raised during that call are dropped.
            if (_changeBySlider)
                return;

            // The slider update is posted to the main thread because zoom changes may be
            // raised off it; the flag is set there, around the update itself.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    _changeByMap = true;
                    ZoomSlider.Value = zoom;
                }
                finally
                {
                    _changeByMap = false;
                }
            });
        }

        private void OnMapSettingsSwitchChanged(object sender, ToggledEventArgs e)
        {

        }

        private void ShowUserMarkersButtonClicked(object sender, EventArgs e)
        {
            lock (ButtonToggleLock)
            {
                // Stops any auto-hide loop that is still running before the buttons are laid out
                // again.
                _cancelHideUserMarkerButton = true;

                // Place Location-Symbol and hide button
                ShowUserMarkersButton.FadeTo(0, FadeDuration)
                    .ContinueWith(t =>
                    {
                        MainThread.BeginInvokeOnMainThread(() => { ShowUserMarkersButton.IsVisible = false; });
                    });

                // Slots are ControlGrid's width divided by six, and button i is centred in slot i
                // using the toggle button's width. At a width of 360 and a toggle width of 40,
                // slots are 60 wide and button 2 moves to 120+10 = 130.
                var buttonWidth = ControlGrid.Width / _userMarkerButtons.Length;
                for (var i = 0; i < _userMarkerButtons.Length; i++)
                {
                    // Copies the loop index so each posted lambda sees its own button rather than
                    // the final value of i.
                    var localCounter = i;
                    MainThread.BeginInvokeOnMainThread(() => { _userMarkerButtons[localCounter].IsVisible = true; });
                    _userMarkerButtons[i].FadeTo(1, FadeDuration);
                    _userMarkerButtons[i].TranslateTo(
                        x: buttonWidth * i + (buttonWidth - ShowUserMarkersButton.Width) / 2,
                        y: _userMarkerButtons[i].TranslationY,
                        length: FadeDuration);
                }

                _cancelHideUserMarkerButton = false;
                var loop = ++_hideUserMarkerButtonLoop;

                // The buttons hide themselves after 20 × 250 ms = 5 s, unless a marker click or
                // another hide sets the cancel flag first, or a later show starts its own loop.
                Task.Run(async () =>
                {
                    for (var i = 0; i < 20; i++)
                    {
                        if (_cancelHideUserMarkerButton || loop != _hideUserMarkerButtonLoop)
                            break;

                        await Task.Delay(250);
                    }

                    // Re-checked after the loop, since the loop ends either by break or after all
                    // 20 delays; only an uncancelled, current loop hides the buttons.
                    if (_cancelHideUserMarkerButton || loop != _hideUserMarkerButtonLoop)
                        return;

                    HideUserMarkerPlacementButtons();
                });
            }
        }

        private void UserMarkerButtonClicked(object sender, EventArgs e)
        {
            lock (ButtonToggleLock)
            {
                // Collapses the row first, then shows InfoLabel.
                HideUserMarkerPlacementButtons();

                MainThread.BeginInvokeOnMainThread(() => { InfoLabel.IsVisible = true; });

                // Fades the label in, waits 3 s, fades it out on the main thread, then hides it.
                // Every visibility change is posted to the main thread.
                InfoLabel.FadeTo(1, FadeDuration).ContinueWith(t =>
                {
                    return Task.Delay(TimeSpan.FromSeconds(3)).ContinueWith(task =>
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            InfoLabel.FadeTo(0, FadeDuration)
                                .ContinueWith(x => { MainThread.BeginInvokeOnMainThread(() => { InfoLabel.IsVisible = false; }); });
                        });
                    });
                });
            }
        }

        private void HideUserMarkerPlacementButtons()
        {
            // Setting the flag here also stops any pending auto-hide loop from running this method
            // a second time.
            _cancelHideUserMarkerButton = true;

            // Show Location-Symbol
            MainThread.BeginInvokeOnMainThread(() => { ShowUserMarkersButton.IsVisible = ViewModel.ShowAddUserMarker; });
            ShowUserMarkersButton.FadeTo(1, FadeDuration);

            // Hide other buttons
            var buttonWidth = ControlGrid.Width / _userMarkerButtons.Length;
            // The last slot's centre, which is where OnControlGridSizeChanged places the toggle
            // button. At a width of 360 and a toggle width of 40, this is 300+10 = 310, so the
            // buttons slide back behind the toggle.
            var endPosition = buttonWidth * (_userMarkerButtons.Length - 1) + (buttonWidth - ShowUserMarkersButton.Width) / 2;
            foreach (var button in _userMarkerButtons)
            {
                button.TranslateTo(endPosition, button.TranslationY, FadeDuration);
                button.FadeTo(0, FadeDuration).ContinueWith(t =>
                {
                    MainThread.BeginInvokeOnMainThread(() => { button.IsVisible = false; });
                });
            }
        }

        private void OnControlGridSizeChanged(object sender, EventArgs e)
        {
            // Returns early while either the toggle button or the button array is still null, or
            // when marker adding is off.
            if (ShowUserMarkersButton == null || _userMarkerButtons == null)
                return;
            if (!ViewModel.ShowAddUserMarker)
                return;

            lock (ButtonToggleLock)
            {
                var buttonWidth = ControlGrid.Width / _userMarkerButtons.Length;

                var endPosition = buttonWidth * (_userMarkerButtons.Length - 1) + (buttonWidth - ShowUserMarkersButton.Width) / 2;
                ShowUserMarkersButton.TranslationX = endPosition;

                // A visible toggle means the row is collapsed, so the buttons stay stacked at the
                // end. Otherwise they are re-spread over the new slot width, centred by each
                // button's own width.
                if (ShowUserMarkersButton.IsVisible)
                {
                    // User Markers should also be hidden
                    foreach (var button in _userMarkerButtons)
                        button.TranslationX = endPosition;
                }
                else
                {
                    for (var i = 0; i < _userMarkerButtons.Length; i++)
                    {
                        _userMarkerButtons[i].TranslationX = buttonWidth * i + (buttonWidth - _userMarkerButtons[i].Width) / 2;
                    }
                }
            }
        }

        /// <summary>
        /// The popup is top-aligned while any input has focus and centred again once the count
        /// returns to 0.
        /// </summary>
        private int _focusedInputFieldsCount;

        private void InputGotFocus(object sender, FocusEventArgs e)
        {
            _focusedInputFieldsCount++;
            PopupFrame.VerticalOptions = _focusedInputFieldsCount > 0 ? LayoutOptions.Start : LayoutOptions.Center ;
            // Jumps to the top without animation, so the start of the popup is in view while
            // typing.
            PopupScrollView.ScrollToAsync(0, 0, false);
        }
        private void InputLostFocus(object sender, FocusEventArgs e)
        {
            _focusedInputFieldsCount--;
            PopupFrame.VerticalOptions = _focusedInputFieldsCount > 0 ? LayoutOptions.Start : LayoutOptions.Center;
        }

        private void OnPopupScrollViewScrolled(object sender, ScrolledEventArgs e)
        {
             SetPopupCloseButtonOpacityForScrollDepth(e.ScrollY, PopupCloseButton);
        }
        private void OnSelectionPopupScrollViewScrolled(object sender, ScrolledEventArgs e)
        {
            SetPopupCloseButtonOpacityForScrollDepth(e.ScrollY, SelectionPopupCloseButton);
        }
        private void OnFilterPopupScrollViewScrolled(object sender, ScrolledEventArgs e)
        {
            SetPopupCloseButtonOpacityForScrollDepth(e.ScrollY, FilterPopupCloseButton);
        }
        private void SetPopupCloseButtonOpacityForScrollDepth(double scrollY, CommandGrid button)
        {
            // Opacity falls linearly with scroll: 0 gives 1, 50 gives 0.5, and 100 or more gives
            // 0.
            var newOpacity = 1 - scrollY / 100.0;
            button.Opacity = Math.Max(newOpacity, 0);
            // Beyond a scroll of 80 (opacity below 0.2), the nearly invisible button stops taking
            // touches.
            button.InputTransparent = newOpacity < 0.2;
        }
    }
}
