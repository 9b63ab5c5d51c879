namespace GenshinCompanion.Core.Model.Settings
{
    /// <summary>Where the map's level selector shows and how; each has its translated name MapLevelSelector_{name}_Name.</summary>
    public enum MapLevelSelector
    {
        None,
        LeftIcon,
        LeftButtons,
        LeftBoth,
        RightIcon,
        RightButtons,
        RightBoth
    }
}
