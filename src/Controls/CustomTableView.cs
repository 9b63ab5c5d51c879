using Xamarin.Forms;

namespace GenshinCompanion.Core.Controls
{
    /// <summary>The app's settings-style table.</summary>
    public class CustomTableView : TableView
    {
        public static readonly BindableProperty SeparatorColorProperty =
            BindableProperty.Create(nameof(SeparatorColor), typeof(Color), typeof(CustomTableView), Color.Default);

        /// <summary>The colour of the lines between the rows.</summary>
        public Color SeparatorColor
        {
            get => (Color)GetValue(SeparatorColorProperty);
            set => SetValue(SeparatorColorProperty, value);
        }
    }
}
