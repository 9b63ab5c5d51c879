/*
 * One repository interface and class for each map data table: map entries, their types, modes,
 * speedrun categories, speedrun steps and enemies. Each class only passes the SQLite service to
 * the shared base, which takes the connection and creates the row type's table. The interfaces let
 * each repository be injected by its own type, while all of them offer the same GetAll and
 * ReplaceAll.
 */
using GenshinCompanion.Core.DependencyServices;
using GenshinCompanion.Core.Model.Data;

namespace GenshinCompanion.Core.Repositories
{
    /// <summary>
    /// An empty interface, so the map entry repository can be asked for by its own type and not by
    /// the generic base.
    /// </summary>
    public interface IMapEntryDatabaseRepository : IBaseDataDatabaseRepository<MapEntry> { }

    public class MapEntryDatabaseRepository : BaseDataDatabaseRepository<MapEntry>, IMapEntryDatabaseRepository
    {
        /// <summary>
        /// Constructing any of these repositories creates its table, so the table exists once the
        /// repository has first been resolved.
        /// </summary>
        public MapEntryDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService) { }
    }

    public interface IMapEntryTypeDatabaseRepository : IBaseDataDatabaseRepository<MapEntryType> { }

    public class MapEntryTypeDatabaseRepository : BaseDataDatabaseRepository<MapEntryType>, IMapEntryTypeDatabaseRepository
    {
        public MapEntryTypeDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService) { }
    }

    public interface IModeDatabaseRepository : IBaseDataDatabaseRepository<Mode> { }

    public class ModeDatabaseRepository : BaseDataDatabaseRepository<Mode>, IModeDatabaseRepository
    {
        public ModeDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService) { }
    }

    public interface ISpeedrunCategoryDatabaseRepository : IBaseDataDatabaseRepository<SpeedrunCategory> { }

    public class SpeedrunCategoryDatabaseRepository : BaseDataDatabaseRepository<SpeedrunCategory>, ISpeedrunCategoryDatabaseRepository
    {
        public SpeedrunCategoryDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService) { }
    }

    public interface ISpeedrunStepDatabaseRepository : IBaseDataDatabaseRepository<SpeedrunStep> { }

    public class SpeedrunStepDatabaseRepository : BaseDataDatabaseRepository<SpeedrunStep>, ISpeedrunStepDatabaseRepository
    {
        public SpeedrunStepDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService) { }
    }

    public interface IEnemyDatabaseRepository : IBaseDataDatabaseRepository<Enemy> { }

    public class EnemyDatabaseRepository : BaseDataDatabaseRepository<Enemy>, IEnemyDatabaseRepository
    {
        public EnemyDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService) { }
    }
}
