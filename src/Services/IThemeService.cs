using GenshinCompanion.Resources;

namespace GenshinCompanion.Core.Services
{
    public interface IThemeService
    {
        /// <summary>Puts the theme's colours into the application's resources; <paramref name="saveSelection"/> also stores it as the selected theme.</summary>
        void ApplyTheme(Theme theme, bool saveSelection);
    }
}
