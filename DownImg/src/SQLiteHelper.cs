using System;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace DownImg
{
    /// <summary>
    /// Access to the program's SQLite database (data\prodata.db, or the one daoyu switched to). Every
    /// command gets its own pooled connection, opened and closed by the Execute method that runs it.
    /// A database file that does not exist yet is created from data\schema.sql.
    /// </summary>
    public static class SQLiteHelper
    {
        public static string ConnectionString = "Data Source=" + AppDomain.CurrentDomain.BaseDirectory + "data\\prodata.db;Pooling=true;FailIfMissing=false";
        // Callers set it to null after a failed query; commands never share a connection, so
        // nothing is held here.
        public static SQLiteConnection Conn;
        private static readonly object openLock = new object();

        public static void changeConnectionStringStrTo(string dbFilePath)
        {
            ConnectionString = "Data Source=" + dbFilePath + ";Pooling=true;FailIfMissing=false";
            Conn = null;
        }

        public static void resetConnectionStringStr()
        {
            changeConnectionStringStrTo(AppDomain.CurrentDomain.BaseDirectory + "data\\prodata.db");
        }

        public static SQLiteCommand CreateCommand(string sql, params SQLiteParameter[] ps)
        {
            SQLiteCommand cmd = new SQLiteCommand(sql, new SQLiteConnection(ConnectionString));
            cmd.Parameters.AddRange(ps);
            return cmd;
        }

        public static DataSet ExecuteDataSet(SQLiteCommand cmd)
        {
            DataSet ds = new DataSet();
            using (Open(cmd))
            using (SQLiteDataAdapter da = new SQLiteDataAdapter(cmd))
            {
                da.Fill(ds);
            }
            return ds;
        }

        public static DataSet ExecuteDataSet(string sql)
        {
            return ExecuteDataSet(CreateCommand(sql));
        }

        public static int ExecuteNonQuery(SQLiteCommand cmd)
        {
            using (Open(cmd))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public static int ExecuteNonQuery(string sql)
        {
            return ExecuteNonQuery(CreateCommand(sql));
        }

        public static object ExecuteScalar(string sql, params SQLiteParameter[] ps)
        {
            SQLiteCommand cmd = CreateCommand(sql, ps);
            using (Open(cmd))
            {
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Runs an INSERT followed by "select last_insert_rowid()" and returns the new id, or "" when
        /// it fails.
        /// </summary>
        public static string InsertAndReturnID(string sql, params SQLiteParameter[] ps)
        {
            try
            {
                object id = ExecuteScalar(sql, ps);
                return id == null ? "" : id.ToString();
            }
            catch
            {
                return "";
            }
        }

        private static SQLiteConnection Open(SQLiteCommand cmd)
        {
            string dbFile = new SQLiteConnectionStringBuilder(cmd.Connection.ConnectionString).DataSource;
            lock (openLock)
            {
                string schema = File.Exists(dbFile) ? null : File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "schema.sql"));
                cmd.Connection.Open();
                if (schema != null)
                {
                    using (SQLiteCommand create = new SQLiteCommand(schema, cmd.Connection))
                    {
                        create.ExecuteNonQuery();
                    }
                }
            }
            return cmd.Connection;
        }
    }
}
