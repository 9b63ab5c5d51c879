/*
 * Returns false for null, for any non-TimeSpan value, and for zero or negative time left;
 * converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Converters
{
    /// <summary>True while a timer (the time left) still runs.</summary>
    public class TimerToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is TimeSpan left && left > TimeSpan.Zero;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
