using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Controls.FastLayer
{
    /// <summary>A named layer of a <see cref="FastLayerView"/>.</summary>
    public class FastLayerChild : ContentView
    {
        public string Name { get; set; }
    }

    /// <summary>Layers stacked over one another: the first layer is on top, the last at the bottom.</summary>
    public class FastLayerView : Grid
    {
        /// <summary>The layers from the top down (a copy).</summary>
        public List<FastLayerChild> ChildrenLayers => Children.OfType<FastLayerChild>().Reverse().ToList();

        /// <summary>
        /// Moves the layer at <paramref name="from"/> to position <paramref name="to"/> (-1: the last, the bottom); the
        /// layers between shift by one. The layers are reordered, not taken out of the page.
        /// </summary>
        public void SetMapLayerPosition(int from, int to)
        {
            var layers = ChildrenLayers;
            var layer = layers[from];
            layers.RemoveAt(from);
            layers.Insert(to < 0 ? layers.Count : to, layer);
            // Raised from the bottom up, so the first layer ends on top.
            for (var i = layers.Count - 1; i >= 0; i--) RaiseChild(layers[i]);
        }
    }
}
