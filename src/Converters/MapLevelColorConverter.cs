using System;
using System.Globalization;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Converters
{
    /// <summary>
    /// A level button's colour: the theme's accent when its level is selected, the text colour
    /// otherwise (the default colour before the theme is applied at start).
    /// </summary>
    public class MapLevelColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => Application.Current.Resources.TryGetValue(value is true ? "PrimaryDarkColor" : "DefaultTextColor", out var color) ? color : Color.Default;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
