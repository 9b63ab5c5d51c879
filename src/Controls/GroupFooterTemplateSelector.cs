using Xamarin.Forms;

namespace GenshinCompanion.Core.Controls
{
    /// <summary>
    /// The rows of a grouped list whose groups end in their footer text: a text item takes the footer
    /// template, any other item the row template.
    /// </summary>
    public class GroupFooterTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate _row;
        private readonly DataTemplate _footer;

        /// <param name="footer">A template of views; its views are put into cells, as the list needs.</param>
        public GroupFooterTemplateSelector(DataTemplate row, DataTemplate footer)
        {
            _row = row;
            _footer = InCell(footer);
        }

        /// <summary>A template of cells holding the views <paramref name="view"/> makes.</summary>
        public static DataTemplate InCell(DataTemplate view) => new DataTemplate(() => new ViewCell { View = (View)view.CreateContent() });

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container) => item is string ? _footer : _row;
    }
}
