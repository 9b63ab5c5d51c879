using System;
using System.Globalization;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Converters
{
    /// <summary>
    /// The width of a flow-list column: the width the parameter asks for, narrowed to the page
    /// when the page is narrower (less the column's margins of 8 on each side).
    /// </summary>
    public class FlowColumnWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var width = System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            var pageWidth = Application.Current?.MainPage?.Width ?? -1;
            return pageWidth > 0 ? Math.Min(width, pageWidth - 16) : width;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
