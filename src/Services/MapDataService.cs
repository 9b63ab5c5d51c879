/*
 * Loads map data files into the local database in one step: Import merges the files table by table
 * and hands each merged sequence to the matching repository's ReplaceAll. All seven calls run
 * inside a single SQLite transaction on the connection from the SQLite service, so the tables are
 * written together.
 */
using System.Collections.Generic;
using System.Linq;
using GenshinCompanion.Core.DependencyServices;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Repositories;

namespace GenshinCompanion.Core.Services
{
    public class MapDataService : IMapDataService
    {
        private readonly ISQLiteService _sqliteService;
        private readonly IMapEntryTypeDatabaseRepository _types;
        private readonly IModeDatabaseRepository _modes;
        private readonly IMapEntryDatabaseRepository _entries;
        private readonly ISpeedrunCategoryDatabaseRepository _speedrunCategories;
        private readonly ISpeedrunStepDatabaseRepository _speedrunSteps;
        private readonly IEnemyDatabaseRepository _enemies;
        private readonly ITipsAndTricksDatabaseRepository _tipsAndTricks;

        public MapDataService(ISQLiteService sqliteService, IMapEntryTypeDatabaseRepository types, IModeDatabaseRepository modes,
            IMapEntryDatabaseRepository entries, ISpeedrunCategoryDatabaseRepository speedrunCategories,
            ISpeedrunStepDatabaseRepository speedrunSteps, IEnemyDatabaseRepository enemies, ITipsAndTricksDatabaseRepository tipsAndTricks)
        {
            _sqliteService = sqliteService;
            _types = types;
            _modes = modes;
            _entries = entries;
            _speedrunCategories = speedrunCategories;
            _speedrunSteps = speedrunSteps;
            _enemies = enemies;
            _tipsAndTricks = tipsAndTricks;
        }

        public void Import(IReadOnlyCollection<MapData> files)
        {
            // RunInTransaction commits only when the action returns; if any ReplaceAll throws, the
            // transaction is rolled back and the exception passes to the caller, so no table keeps
            // a partial import.
            _sqliteService.GetConnection().RunInTransaction(() =>
            {
                // SelectMany concatenates each file's rows in the order of the collection, e.g.
                // files with 3 and 2 types give 5; an empty collection gives every repository an
                // empty sequence.
                _types.ReplaceAll(files.SelectMany(f => f.Types));
                _modes.ReplaceAll(files.SelectMany(f => f.Modes));
                _entries.ReplaceAll(files.SelectMany(f => f.Entries));
                _speedrunCategories.ReplaceAll(files.SelectMany(f => f.SpeedrunCategories));
                _speedrunSteps.ReplaceAll(files.SelectMany(f => f.SpeedrunSteps));
                _enemies.ReplaceAll(files.SelectMany(f => f.Enemies));
                _tipsAndTricks.ReplaceAll(files.SelectMany(f => f.TipsAndTricks));
            });
        }
    }
}
