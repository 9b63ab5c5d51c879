/*
 * Switches the app's colours: ApplyTheme writes a theme's palette into the application-wide
 * resource dictionary and, when asked, remembers the theme in the settings.
 */
using System.Collections.Generic;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Resources;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Services
{
    public class ThemeService : IThemeService
    {
        /// <summary>
        /// The resource keys that get overwritten; every palette must list at least this many
        /// colours, matched by position.
        /// </summary>
        private static readonly string[] ColorKeys =
        {
            "DefaultTextColor", "DarkBackgroundColor", "DarkerBackgroundColor", "LightTextColor", "DisabledTextColor",
            "DisabledBackgroundColor", "AlternativeDisabledColor", "PrimaryDarkColor", "CheckBoxColor", "TextColor"
        };

        /// <summary>Each theme's colours, in the order of <see cref="ColorKeys"/>.</summary>
        private static readonly Dictionary<Theme, string[]> Palettes = new Dictionary<Theme, string[]>
        {
            { Theme.Default, new[] { "#ECE5D8", "#2E3440", "#242933", "#A7A29A", "#6B6F78", "#3B4252", "#4C566A", "#B38B4D", "#D3BC8E", "#ECE5D8" } },
            { Theme.Dark, new[] { "#E0E0E0", "#121212", "#000000", "#9E9E9E", "#616161", "#212121", "#424242", "#7E57C2", "#B39DDB", "#E0E0E0" } },
            { Theme.Light, new[] { "#212121", "#FAFAFA", "#E0E0E0", "#616161", "#9E9E9E", "#EEEEEE", "#BDBDBD", "#1976D2", "#1976D2", "#212121" } }
        };

        private readonly IAppSettings _appSettings;

        public ThemeService(IAppSettings appSettings)
        {
            _appSettings = appSettings;
        }

        public void ApplyTheme(Theme theme, bool saveSelection)
        {
            // A theme with no palette here throws KeyNotFoundException before any colour changes.
            var palette = Palettes[theme];
            var resources = Application.Current.Resources;
            for (var i = 0; i < ColorKeys.Length; i++)
                resources[ColorKeys[i]] = Color.FromHex(palette[i]);

            // Without saveSelection the colours change but the stored choice stays.
            if (saveSelection) _appSettings.SelectedAppTheme = theme;
        }
    }
}
