using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Converters
{
    /// <summary>Visible (true) when the value holds something: a non-empty text or collection, or any other set value.</summary>
    public class EmptyToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !IsEmpty(value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();

        internal static bool IsEmpty(object value)
            => value == null
               || value is string text && string.IsNullOrWhiteSpace(text)
               || value is IEnumerable items && !(value is string) && !items.GetEnumerator().MoveNext();
    }
}
