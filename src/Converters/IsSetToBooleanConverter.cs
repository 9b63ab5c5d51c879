/*
 * Returns true for any non-null value, including an empty string, false or zero; only null gives
 * false, and converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Converters
{
    /// <summary>True when the value is set (not null).</summary>
    public class IsSetToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
