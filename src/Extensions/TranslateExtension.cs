/*
 * Looks a string key up in the app's resources for the resource culture, and the model classes
 * call it directly with a null provider.
 */
using System;
using GenshinCompanion.Core.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GenshinCompanion.Core.Extensions
{
    /// <summary>The translated text of a string key: {extensions:Translate Key} or {extensions:Translate Text=Key}.</summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension<string>
    {
        public string Text { get; set; }

        /// <summary>
        /// A null key gives an empty text; a key missing from the resources is shown as the key
        /// itself.
        /// </summary>
        public string ProvideValue(IServiceProvider serviceProvider)
            => Text == null ? string.Empty : AppResources.ResourceManager.GetString(Text, AppResources.Culture) ?? Text;

        /// <summary>
        /// XAML calls the non-generic interface, which passes through to the typed lookup.
        /// </summary>
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
