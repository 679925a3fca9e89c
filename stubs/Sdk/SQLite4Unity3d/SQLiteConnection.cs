// Stand-in for SQLite4Unity3d (SQLiteConnection, SQLiteOpenFlags, TableQuery<T>), handed on to sqlite-net-pcl (namespace SQLite).
using System;

namespace SQLite4Unity3d
{
    [Flags]
    public enum SQLiteOpenFlags
    {
        /// <summary>
        /// Only these three flags are defined here, while SQLite4Unity3d's enum also has mutex and
        /// cache flags. These three have the same numbers in sqlite-net, so the cast by number
        /// keeps their meaning.
        /// </summary>
        ReadOnly = 1, ReadWrite = 2, Create = 4,
    }

    public class SQLiteConnection : SQLite.SQLiteConnection
    {
        public SQLiteConnection(string databasePath, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks = false)
            : base(databasePath, (SQLite.SQLiteOpenFlags)(int)openFlags, storeDateTimeAsTicks) { }
    }

    public class TableQuery<T> : SQLite.TableQuery<T>
    {
        public TableQuery(SQLite.SQLiteConnection conn) : base(conn) { }
    }
}
