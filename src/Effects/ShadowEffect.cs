using Xamarin.Forms;

namespace GenshinCompanion.Core.Effects
{
    /// <summary>A drop shadow behind a view's content; each platform draws it.</summary>
    public class ShadowEffect : RoutingEffect
    {
        public ShadowEffect() : base("GenshinCompanion.ShadowEffect")
        {
        }

        public double Radius { get; set; }
        public double DistanceX { get; set; }
        public double DistanceY { get; set; }
        public Color Color { get; set; } = Color.Black;
    }
}
