// Stands in for Mapsui.Forms' MapControl: the Forms view that shows a Mapsui map. It hands its
// size to the map's navigator (served Mapsui core keeps viewport, zoom and layers) and raises
// the tap gestures the phone reports.
using System;
using Mapsui;
using Xamarin.Forms;

namespace Mapsui.UI.Forms
{
    public enum TapType
    {
        Single,
        Double,
        Long
    }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(MPoint worldPosition)
        {
            WorldPosition = worldPosition;
        }

        /// <summary>Where the map was tapped, in the map's own coordinates.</summary>
        public MPoint WorldPosition { get; }
    }

    public class MapControl : View
    {
        public MapControl()
        {
            Map = new Map();
        }

        /// <summary>The map shown (served Mapsui core).</summary>
        public Map Map { get; }

        public event EventHandler<TappedEventArgs> SingleTap;
        public event EventHandler<TappedEventArgs> DoubleTap;
        public event EventHandler<TappedEventArgs> LongTap;

        /// <summary>What the phone calls when the user taps the map at a world position.</summary>
        public void SendTap(TapType type, MPoint worldPosition)
        {
            var handler = type == TapType.Single ? SingleTap : type == TapType.Double ? DoubleTap : LongTap;
            handler?.Invoke(this, new TappedEventArgs(worldPosition));
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width > 0 && height > 0) Map.Navigator.SetSize(width, height);
        }
    }
}
