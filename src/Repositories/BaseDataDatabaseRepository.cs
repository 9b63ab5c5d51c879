using System.Collections.Generic;
using GenshinCompanion.Core.DependencyServices;
using SQLite;

namespace GenshinCompanion.Core.Repositories
{
    /// <summary>The access to one map data table that every table's repository shares.</summary>
    public interface IBaseDataDatabaseRepository<T>
    {
        /// <summary>Every row: rows with a number key in key order, others in the order stored.</summary>
        List<T> GetAll();

        /// <summary>Deletes every row and stores these (a later row replaces an earlier one with its key); runs inside the caller's transaction.</summary>
        void ReplaceAll(IEnumerable<T> rows);
    }

    /// <summary>Keeps the rows of <typeparamref name="T"/> in its own table of the app's database.</summary>
    public abstract class BaseDataDatabaseRepository<T> : IBaseDataDatabaseRepository<T> where T : new()
    {
        protected readonly SQLiteConnection Connection;

        protected BaseDataDatabaseRepository(ISQLiteService sqliteService)
        {
            Connection = sqliteService.GetConnection();
            Connection.CreateTable<T>();
        }

        public List<T> GetAll() => Connection.Table<T>().ToList();

        public void ReplaceAll(IEnumerable<T> rows)
        {
            Connection.DeleteAll<T>();
            Connection.InsertAll(rows, "OR REPLACE", false);
        }
    }
}
