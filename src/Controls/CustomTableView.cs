using Xamarin.Forms;

namespace GenshinCompanion.Core.Controls
{
    /// <summary>The app's settings-style table.</summary>
    public class CustomTableView : TableView
    {
    }
}
