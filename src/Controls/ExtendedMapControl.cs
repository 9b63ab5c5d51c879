using System;
using System.Collections.Generic;
using System.Linq;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.ViewModels;
using GenshinCompanion.Resources;
using Mapsui;
using Mapsui.Layers;
using Mapsui.Styles;
using Mapsui.UI.Forms;

namespace GenshinCompanion.Core.Controls
{
    /// <summary>
    /// The map page's map: each entry type is a layer of points, filled from the page's
    /// <see cref="MapViewModel"/>; the game map's longitude and latitude are the map's x and y. A
    /// tap of the kind the settings name selects the entries at it, the user marker gesture places
    /// the chosen marker.
    /// </summary>
    public class ExtendedMapControl : MapControl
    {
        /// <summary>How far from a tap, in screen units, an entry still counts as tapped.</summary>
        private const double TouchRadius = 24;

        /// <summary>How many times the closest zoom magnifies the whole map.</summary>
        private const double MaxMagnification = 64;

        private static readonly string ImagePrefix = "embedded://" + typeof(ResourceAccess).Assembly.GetName().Name + ".Images.";

        private MapInteraction _mapInteraction;
        private MapInteraction _addUserMarkerAction;
        private MRect _extent;
        private double _raisedResolution;
        private bool _fitted;

        public ExtendedMapControl()
        {
            Map.Navigator.ViewportChanged += (sender, e) => OnViewportChanged();
        }

        /// <summary>Raised with the new zoom percentage when the map's zoom changed.</summary>
        public event EventHandler<double> ZoomChanged;

        /// <summary>The zoom: 0 shows the whole map, 100 is the closest.</summary>
        public double ZoomPercentage
        {
            get
            {
                var resolution = Map.Navigator.Viewport.Resolution;
                if (resolution <= 0 || MaxResolution <= 0) return 0;
                return Math.Min(100, Math.Max(0, 100 * Math.Log(MaxResolution / resolution) / Math.Log(MaxMagnification)));
            }
        }

        private MapViewModel ViewModel => BindingContext as MapViewModel;

        /// <summary>The resolution that shows the whole map.</summary>
        private double MaxResolution
        {
            get
            {
                var viewport = Map.Navigator.Viewport;
                return _extent == null || viewport.Width <= 0 ? 0 : Math.Max(_extent.Width / viewport.Width, _extent.Height / viewport.Height);
            }
        }

        /// <summary>Handles the map gestures as the settings name them and draws every layer.</summary>
        public void RegisterEvents(MapInteraction mapInteraction, MapInteraction addUserMarkerAction)
        {
            _mapInteraction = mapInteraction;
            _addUserMarkerAction = addUserMarkerAction;
            SingleTap += OnSingleTap;
            DoubleTap += OnDoubleTap;
            LongTap += OnLongTap;

            var entries = ViewModel?.MapEntries ?? new List<MapEntry>();
            _extent = entries.Count == 0
                ? new MRect(0, 0, 100, 100)
                : new MRect(entries.Min(e => e.Longitude), entries.Min(e => e.Latitude), entries.Max(e => e.Longitude), entries.Max(e => e.Latitude));
            _extent = _extent.Grow(Math.Max(1, Math.Max(_extent.Width, _extent.Height) * 0.1));
            Map.Navigator.OverridePanBounds = _extent;
            UpdateZoomBounds();
            foreach (var type in ViewModel?.LayerTypes ?? new List<string>()) UpdateSingleLayer(type);
        }

        public void UnregisterEvents()
        {
            SingleTap -= OnSingleTap;
            DoubleTap -= OnDoubleTap;
            LongTap -= OnLongTap;
        }

        /// <summary>Draws the entries of one type again, as the filters, the level and the save data say.</summary>
        public void UpdateSingleLayer(string type)
        {
            var viewModel = ViewModel;
            if (viewModel == null) return;
            var layer = Map.Layers.FindLayer(type).OfType<MemoryLayer>().FirstOrDefault();
            if (layer == null)
            {
                layer = new MemoryLayer(type) { Style = null };
                Map.Layers.Add(layer);
            }
            var done = viewModel.DoneEntries;
            layer.Features = viewModel.GetShownEntries(type).Select(entry =>
            {
                var feature = new PointFeature(entry.Longitude, entry.Latitude);
                feature["entry"] = entry;
                feature["done"] = !(entry is UserMarker) && done.Contains(entry.Id);
                // Done entries stay on the map, faded.
                feature.Styles.Add(new ImageStyle { Image = ImagePrefix + type + ".png", Opacity = (bool)feature["done"] ? 0.4f : 1f });
                return (IFeature)feature;
            }).ToList();
            layer.DataHasChanged();
        }

        /// <summary>Centres the map on the point, at the resolution given or the current one.</summary>
        public void NavigateToPoint(double longitude, double latitude, double? resolution)
            => Map.Navigator.CenterOnAndZoomTo(new MPoint(longitude, latitude), resolution ?? Map.Navigator.Viewport.Resolution, 0);

        public void ZoomToPercentage(double percentage)
        {
            if (MaxResolution <= 0) return;
            var resolution = MaxResolution * Math.Pow(MaxMagnification, -percentage / 100);
            // The same zoom coming back (e.g. from the slider following the map) changes nothing.
            if (Math.Abs(resolution - Map.Navigator.Viewport.Resolution) > resolution * 1e-9) Map.Navigator.ZoomTo(resolution, 0);
        }

        /// <summary>The entries drawn within the touch radius of a world position.</summary>
        public List<MapEntry> EntriesNear(MPoint position)
        {
            var radius = TouchRadius * Map.Navigator.Viewport.Resolution;
            return Map.Layers.OfType<MemoryLayer>().Where(l => l.Enabled).SelectMany(l => l.Features).OfType<PointFeature>()
                .Where(f => f.Point.Distance(position) <= radius).Select(f => (MapEntry)f["entry"]).ToList();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            UpdateZoomBounds();
        }

        /// <summary>The zoom reaches from the whole map to <see cref="MaxMagnification"/> times it; the first time, the whole map shows.</summary>
        private void UpdateZoomBounds()
        {
            var maxResolution = MaxResolution;
            if (maxResolution <= 0) return;
            Map.Navigator.OverrideZoomBounds = new MMinMax(maxResolution / MaxMagnification, maxResolution);
            if (_fitted) return;
            _fitted = true;
            Map.Navigator.CenterOnAndZoomTo(_extent.Centroid, maxResolution, 0);
        }

        private void OnViewportChanged()
        {
            var resolution = Map.Navigator.Viewport.Resolution;
            if (resolution == _raisedResolution) return;
            _raisedResolution = resolution;
            ZoomChanged?.Invoke(this, ZoomPercentage);
        }

        private void OnSingleTap(object sender, TappedEventArgs e) => OnTapped(MapInteraction.SingleTap, e.WorldPosition);
        private void OnDoubleTap(object sender, TappedEventArgs e) => OnTapped(MapInteraction.DoubleTap, e.WorldPosition);
        private void OnLongTap(object sender, TappedEventArgs e) => OnTapped(MapInteraction.LongTap, e.WorldPosition);

        private void OnTapped(MapInteraction gesture, MPoint position)
        {
            var viewModel = ViewModel;
            if (viewModel == null) return;
            if (gesture == _addUserMarkerAction && viewModel.IsPlacingUserMarker) _ = viewModel.PlaceUserMarker(position.X, position.Y);
            else if (gesture == _mapInteraction) viewModel.SelectEntries(EntriesNear(position));
        }
    }
}
