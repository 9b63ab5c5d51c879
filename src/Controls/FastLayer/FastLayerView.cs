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

    /// <summary>Layers stacked over one another in draw order: the first at the bottom, the last on top.</summary>
    public class FastLayerView : Grid
    {
        /// <summary>The layers in draw order (a copy).</summary>
        public List<FastLayerChild> ChildrenLayers => Children.OfType<FastLayerChild>().ToList();

        /// <summary>
        /// Puts the layer at <paramref name="from"/> at position <paramref name="to"/> (-1: the top); the layer
        /// that was there takes the freed place. The layers are reordered, not taken out of the page.
        /// </summary>
        public void SetMapLayerPosition(int from, int to)
        {
            var layers = ChildrenLayers;
            if (to < 0) to = layers.Count - 1;
            (layers[from], layers[to]) = (layers[to], layers[from]);
            foreach (var layer in layers) RaiseChild(layer);
        }
    }
}
