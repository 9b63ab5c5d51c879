/*
 * Drives the map page's switch between the community and filter tabs, and records user reports
 * about map locations. A tab tap fades and resets the tapped tab, slides the other tab, flips
 * ViewModel.CommunityDataVisibility, re-filters the entries and reorders the map layers through
 * ZIndexPermutation. The shared CommunityDataVisibility flag decides which switch is allowed. A
 * report adds a pin to the user's matching cache, sends an analytics event, may remove the
 * teleporter marker and, when syncing, stamps the last update.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using GenshinCompanion.Core.Constants;
using static GenshinCompanion.Core.Constants.Animations;
using GenshinCompanion.Core.Controls.FastLayer;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Core.ViewModels;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Newtonsoft.Json;
using Mapsui.UI.Forms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace GenshinCompanion.Core.Pages
{
    public partial class MapPage : MvxContentPage<MapViewModel>
    {
        #region Private methods

        /// <summary>
        /// When the community view is already showing, a tap here switches back to the filter view
        /// instead.
        /// </summary>
        private void CommunityTab_OnTapped(object sender, EventArgs e)
        {
            if (ViewModel.CommunityDataVisibility)
            {
                FilterTabCheck();
                return;
            }

            CommunityTab.FadeText(FadeDuration, 0);
            CommunityTab.FadeSegment(FadeDuration, 0);

            // All four text transforms get the same tuple after the fades start.
            CommunityTab.TextTransform00 = CommunityTab.TextTransform01 = CommunityTab.TextTransform10 = CommunityTab.TextTransform11 =
                (0, 0, 0.01f, 0.01f);

            // Slides the filter tab from its current X back to 0 over the same duration as the
            // fades.
            FilterTab.AnimateX(FilterTab.TranslationX, 0, FadeDuration);

            ViewModel.CommunityDataVisibility = true;

            // A null community theme falls back to DefaultTheme.
            var theme = ViewModel.CommunityObject.Theme;
            if (theme != null)
                FilterEntries(theme);
            else
                FilterEntries(ViewModel.CommunityObject.DefaultTheme);

            // Passing false gives the community layer order; FilterTabCheck passes true to restore
            // the filter order.
            ZIndexPermutation(false);
        }

        private void FilterTab_OnTapped(object sender, EventArgs e)
        {
            FilterTabCheck();
        }

        /// <summary>
        /// The guard makes repeated filter-tab taps do nothing while the filter view is already
        /// showing.
        /// </summary>
        private void FilterTabCheck()
        {
            if (!ViewModel.CommunityDataVisibility) return;

            FilterTab.FadeText(FadeDuration, 0);
            FilterTab.FadeSegment(FadeDuration, 0);

            FilterTab.TextTransform00 = FilterTab.TextTransform01 = FilterTab.TextTransform10 = FilterTab.TextTransform11 =
                (0, 0, 0.01f, 0.01f);

            // Moves the community tab out to CommunityHorizontalOffset.Width, the reverse of the
            // slide in CommunityTab_OnTapped.
            CommunityTab.AnimateX(CommunityTab.TranslationX, CommunityHorizontalOffset.Width, FadeDuration);

            ViewModel.CommunityDataVisibility = false;

            // Filtering goes back to the entry stored under MapFilterCategories.Category.
            FilterEntries(ViewModel.ActiveFilterData[MapFilterCategories.Category]);

            ZIndexPermutation(true);
        }

        private void ZIndexPermutation(bool filterVisible)
        {
            // The indices are read on entry; the second move of each branch reads its layer's index
            // again, since the first move shifts the layers.
            int widgetsInitialOrder = LayeredView.ChildrenLayers
                .IndexOf(LayeredView.ChildrenLayers.FirstOrDefault(layer => layer.Name == "MapWidgets"));

            int customLayerInitialOrder = LayeredView.ChildrenLayers
                .IndexOf(LayeredView.ChildrenLayers.FirstOrDefault(layer => layer.Name == "CustomMapLayers"));

            // Each branch moves one named layer to a fixed target and places the other relative to
            // it, so the two branches are each other's reverse.
            if (filterVisible)
            {
                LayeredView.SetMapLayerPosition(widgetsInitialOrder, customLayerInitialOrder);
                LayeredView.SetMapLayerPosition(LayeredView.ChildrenLayers.FindIndex(layer => layer.Name == "CustomMapLayers"), -1);
            }
            else
            {
                LayeredView.SetMapLayerPosition(customLayerInitialOrder, -1);
                LayeredView.SetMapLayerPosition(LayeredView.ChildrenLayers.FindIndex(layer => layer.Name == "MapWidgets"), 0);
            }
        }

        private void MessageService_ReportReceived(ReportEventArgs e)
        {
            // Reports are dropped entirely when no user is present, so nothing is cached or
            // tracked.
            if (ViewModel.User == null) return;

            var eventParams = new Dictionary<string, string>()
            {
                {"Region", ViewModel.SelectedRegion.NetworkName },
                {"Sync", $"{ViewModel.UserSync}" }
            };

            switch (e.Type)
            {
                case ReportEventArgs.ReportType.DormantLocation:
                    // Dormant and not-present pins set TimeSpanReference; revival pins leave it
                    // unset.
                    ViewModel.User.PushDormant(new MapPin()
                    {
                        Location = e.Position,
                        Region = ViewModel.SelectedRegion.NetworkName,
                        TimeSpanReference = true
                    }); // Update dormant cache

                    eventParams.Add("Type", "Dormant");
                    break;

                case ReportEventArgs.ReportType.UndormantLocation:
                    ViewModel.User.PushRevival(new MapPin()
                    {
                        Location = e.Position,
                        Region = ViewModel.SelectedRegion.NetworkName
                    }); // Update undormant cache

                    eventParams.Add("Type", "Undormant");
                    break;

                case ReportEventArgs.ReportType.NotPresent:
                    ViewModel.User.PushNotPresent(new MapPin()
                    {
                        Location = e.Position,
                        Region = ViewModel.SelectedRegion.NetworkName,
                        TimeSpanReference = true
                    }); // Update not-present cache

                    eventParams.Add("Type", "NotPresent");
                    break;

                // An unknown type caches nothing, but the event below is still tracked, with only
                // Region and Sync.
                default: // Invalid
                    break;
            }

            Analytics.TrackEvent("UserContribution", eventParams);

            // Dormant reports keep the teleporter marker; undormant reports pass true and
            // not-present reports pass false.
            if (e.Type != ReportEventArgs.ReportType.DormantLocation)
                ViewModel.TeleportComponent.DespawnTeleporterMarker(e.Type != ReportEventArgs.ReportType.NotPresent);

            if (ViewModel.UserSync)
            {
                // Trim drops the stray space when either name part is empty, e.g. "Ann " becomes
                // "Ann".
                ViewModel.LastUpdatedBy = $"{ViewModel.User.Forename} {ViewModel.User.Surname}".Trim();
                ViewModel.LastUpdated = DateTime.UtcNow;
            }
        }
        #endregion
    }
}
