using GenshinCompanion.Core.ViewModels;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Templates
{
    /// <summary>
    /// The template of a map filter entry: a switch for an on/off entry, a segmented control for a
    /// choice among a few values, a picker for more than a few.
    /// </summary>
    public class MapFilterEntryDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>The most values a segmented control shows.</summary>
        private const int SegmentedValues = 3;

        public DataTemplate DefaultDataTemplate { get; set; }
        public DataTemplate RegionFilterDataTemplate { get; set; }
        public DataTemplate SpecialDataTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var values = ((MapFilterEntry)item).TranslatedValues;
            if (values == null) return SpecialDataTemplate;
            return values.Count > SegmentedValues ? RegionFilterDataTemplate : DefaultDataTemplate;
        }
    }
}
