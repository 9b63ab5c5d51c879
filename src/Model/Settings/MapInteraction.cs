namespace GenshinCompanion.Core.Model.Settings
{
    /// <summary>The map gestures a setting can name; each has its translated name MapInteraction_{name}_Name.</summary>
    public enum MapInteraction
    {
        SingleTap,
        DoubleTap,
        LongTap
    }
}
