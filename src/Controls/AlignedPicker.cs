using Xamarin.Forms;

namespace GenshinCompanion.Core.Controls
{
    /// <summary>A picker whose selected item's text is aligned as <see cref="TextAlignment"/> says.</summary>
    public class AlignedPicker : Picker
    {
        public TextAlignment TextAlignment
        {
            get => HorizontalTextAlignment;
            set => HorizontalTextAlignment = value;
        }
    }
}
