namespace GenshinCompanion.Core.Constants
{
    /// <summary>The lengths of the app's animations.</summary>
    public static class Animations
    {
        /// <summary>How long a fade or slide on the map page takes, in milliseconds.</summary>
        public const uint FadeDuration = 250;
    }
}
