using SQLite;

namespace GenshinCompanion.Core.DependencyServices
{
    /// <summary>The app's database; the head project provides it.</summary>
    public interface ISQLiteService
    {
        SQLiteConnection GetConnection();
    }
}
