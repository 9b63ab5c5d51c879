// Stands in for Mapsui.Forms' MapControl: the Forms view that shows a Mapsui map.
using Mapsui;
using Xamarin.Forms;

namespace Mapsui.UI.Forms
{
    public class MapControl : View
    {
        public MapControl()
        {
            Map = new Map();
        }

        /// <summary>The map shown (served Mapsui core).</summary>
        public Map Map { get; set; }
    }
}
