using System;
using System.Globalization;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Converters
{
    /// <summary>Visible (true) when the value is empty: the reverse of <see cref="EmptyToVisibilityConverter"/>.</summary>
    public class EmptyToNegateVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => EmptyToVisibilityConverter.IsEmpty(value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
