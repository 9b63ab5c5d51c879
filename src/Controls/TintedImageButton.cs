/*
 * Adds a bindable Foreground colour to an image button, so the tint can be bound or styled in
 * XAML; it defaults to Color.Default, meaning no colour set.
 */
using Xamarin.Forms;

namespace GenshinCompanion.Core.Controls
{
    /// <summary>An image button drawn in one colour, <see cref="Foreground"/>.</summary>
    public class TintedImageButton : ImageButton
    {
        public static readonly BindableProperty ForegroundProperty =
            BindableProperty.Create(nameof(Foreground), typeof(Color), typeof(TintedImageButton), Color.Default);

        public Color Foreground
        {
            get => (Color)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }
    }
}
