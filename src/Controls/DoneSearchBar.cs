using Xamarin.Forms;

namespace GenshinCompanion.Core.Controls
{
    /// <summary>A search bar whose keyboard offers "done".</summary>
    public class DoneSearchBar : SearchBar
    {
    }
}
