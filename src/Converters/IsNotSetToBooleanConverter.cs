/*
 * Returns true only for null; any other value, including an empty string or false, counts as set,
 * and converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Converters
{
    /// <summary>True when the value is not set (null).</summary>
    public class IsNotSetToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value == null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
