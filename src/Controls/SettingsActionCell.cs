using Xamarin.Forms;

namespace GenshinCompanion.Core.Controls
{
    /// <summary>A table row that runs its command when tapped.</summary>
    public class SettingsActionCell : TextCell
    {
    }
}
