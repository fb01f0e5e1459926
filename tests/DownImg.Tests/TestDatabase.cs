/*
 * Gives each test a new SQLite file, named with a GUID, and points the static SQLiteHelper at it.
 * InsertRow and LoadRow let tests write a prolist row and read it back. Dispose points
 * SQLiteHelper back, releases pooled connections and deletes the file.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace DownImg.Tests
{
    // Points SQLiteHelper at a new database file in the temp folder for one test class.
    public abstract class TestDatabase : IDisposable
    {
        protected readonly string dbFile = Path.Combine(Path.GetTempPath(), "downimg-" + Guid.NewGuid().ToString("N") + ".db");

        protected TestDatabase()
        {
            SQLiteHelper.changeConnectionStringStrTo(dbFile);
        }

        protected DataRow InsertRow(string columns, string values)
        {
            // Columns and values go into the SQL as raw text, so callers must quote their own
            // literals; the new rowid is used to reload the row.
            string id = SQLiteHelper.InsertAndReturnID("INSERT INTO prolist (" + columns + ") VALUES (" + values + ");select last_insert_rowid();");
            return LoadRow(id);
        }

        protected static DataRow LoadRow(string number)
        {
            // Rows[0] throws if no row has this number.
            return SQLiteHelper.ExecuteDataSet(SQLiteHelper.CreateCommand("SELECT * FROM prolist WHERE number=@n", new SQLiteParameter("@n", number))).Tables[0].Rows[0];
        }

        public void Dispose()
        {
            SQLiteHelper.resetConnectionStringStr();
            // Pooled connections can still hold the file open, and releasing them lets File.Delete
            // remove it.
            SQLiteConnection.ClearAllPools();
            File.Delete(dbFile);
        }
    }
}
