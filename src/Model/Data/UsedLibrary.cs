namespace GenshinCompanion.Core.Model.Data
{
    /// <summary>A library the app is built on.</summary>
    public class UsedLibrary
    {
        public string Name { get; set; }
        public string UsedVersion { get; set; }
        public string Description { get; set; }
        public string ProjectUrl { get; set; }
    }
}
