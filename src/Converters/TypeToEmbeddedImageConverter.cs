using System;
using System.Globalization;
using GenshinCompanion.Resources;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Converters
{
    /// <summary>The image of a map entry type (its id): "{type}.png" embedded in the resources assembly.</summary>
    public class TypeToEmbeddedImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is string type && !string.IsNullOrEmpty(type) ? ImageSource.FromStream(() => ResourceAccess.GetImageStream(type + ".png")) : null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
