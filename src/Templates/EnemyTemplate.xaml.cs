/*
 * Backs a XAML resource dictionary, compiled at build time, whose entries load on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GenshinCompanion.Core.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnemyTemplate : ResourceDictionary
    {
        /// <summary>
        /// Without InitializeComponent the dictionary would hold none of its XAML resources.
        /// </summary>
        public EnemyTemplate()
            => InitializeComponent();
    }
}
