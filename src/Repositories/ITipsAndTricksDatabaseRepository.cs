/*
 * The repository type of the tips and tricks rows, adding nothing to the shared access.
 */
using GenshinCompanion.Core.Model.Data;

namespace GenshinCompanion.Core.Repositories
{
    public interface ITipsAndTricksDatabaseRepository : IBaseDataDatabaseRepository<TipsAndTricks>
    {
    }
}
