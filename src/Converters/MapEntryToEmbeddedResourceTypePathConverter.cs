using System;
using System.Globalization;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.ViewModels;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Converters
{
    /// <summary>The type of a map entry (or of a search result's entry): the path an <c>EmbeddedResourceImage</c> resolves to the type's image.</summary>
    public class MapEntryToEmbeddedResourceTypePathConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => ((value as MapViewModel.SearchResult)?.Entry ?? value as MapEntry)?.Type;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
