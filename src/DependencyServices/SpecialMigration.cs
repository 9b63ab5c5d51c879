using Newtonsoft.Json.Linq;

namespace GenshinCompanion.Core.DependencyServices
{
    /// <summary>An older install's data that the head found and the user can take over.</summary>
    public class SpecialMigration
    {
        public string Title { get; set; }

        /// <summary>The older install's settings, by setting name.</summary>
        public JObject Settings { get; set; }
    }
}
