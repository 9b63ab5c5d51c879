/*
 * Shows an image named by a plain string. Setting DatabaseSource replaces the cached image's
 * Source with a stream from ResourceAccess, or clears it when the name is null or empty.
 */
using FFImageLoading.Forms;
using GenshinCompanion.Resources;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Controls
{
    /// <summary>An image named by the map data (<see cref="DatabaseSource"/>), read from the resources assembly.</summary>
    public class DatabaseImage : CachedImage
    {
        public static readonly BindableProperty DatabaseSourceProperty =
            BindableProperty.Create(nameof(DatabaseSource), typeof(string), typeof(DatabaseImage), null,
                propertyChanged: (bindable, oldValue, newValue) => ((DatabaseImage)bindable).Source = string.IsNullOrEmpty((string)newValue)
                    ? null
                    : ImageSource.FromStream(() => ResourceAccess.GetImageStream((string)newValue)));

        public string DatabaseSource
        {
            get => (string)GetValue(DatabaseSourceProperty);
            set => SetValue(DatabaseSourceProperty, value);
        }
    }
}
