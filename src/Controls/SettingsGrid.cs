using Xamarin.Forms;

namespace GenshinCompanion.Core.Controls
{
    /// <summary>A settings row: an icon column, a text column taking the rest, a column for the control.</summary>
    public class SettingsGrid : Grid
    {
        public SettingsGrid()
        {
            ColumnSpacing = 10;
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        }
    }
}
