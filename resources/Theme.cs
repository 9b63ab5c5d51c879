namespace GenshinCompanion.Resources
{
    /// <summary>The app's colour themes; each has its translated name Theme_{name}_Name.</summary>
    public enum Theme
    {
        Default,
        Dark,
        Light
    }
}
