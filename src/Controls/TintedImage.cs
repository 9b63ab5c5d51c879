/*
 * Adds a bindable Foreground colour to a cached image, so the tint can be bound or styled in XAML;
 * it defaults to Color.Default, meaning no colour set.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Controls
{
    /// <summary>An image drawn in one colour, <see cref="Foreground"/>.</summary>
    public class TintedImage : CachedImage
    {
        public static readonly BindableProperty ForegroundProperty =
            BindableProperty.Create(nameof(Foreground), typeof(Color), typeof(TintedImage), Color.Default);

        public Color Foreground
        {
            get => (Color)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }
    }
}
