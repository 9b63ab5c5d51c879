/*
 * Binds TipsAndTricks to the generic base database repository and adds no members of its own
 * beyond a constructor that hands the SQLite service to the base.
 */
using GenshinCompanion.Core.DependencyServices;
using GenshinCompanion.Core.Model.Data;

namespace GenshinCompanion.Core.Repositories
{
    public class TipsAndTricksDatabaseRepository : BaseDataDatabaseRepository<TipsAndTricks>, ITipsAndTricksDatabaseRepository
    {
        public TipsAndTricksDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService)
        {
        }
    }
}
