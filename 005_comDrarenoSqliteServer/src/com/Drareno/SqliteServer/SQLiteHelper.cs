using System;
using System.Data;
using System.Data.SQLite;
using com.Drareno.Utility;

namespace com.Drareno.SqliteServer
{
    /// <summary>
    /// Runs SQL on a database file; each call opens its own connection. A "PRAGMA ..." run
    /// through ExecuteNonQuery(sql) is kept and replayed on every later connection, so settings
    /// such as case_sensitive_like last beyond the call that made them.
    /// </summary>
    public static class SQLiteHelper
    {
        private static string pragma;

        /// <summary>The main database, AppFilePath.DBPath + DBName.</summary>
        public static string GetConnectionStr()
        {
            // The two parts are joined without a separator, so DBPath must end with one.
            return GetConnectionStr(AppFilePath.DBPath + AppFilePath.DBName);
        }

        /// <summary>An empty path means the main database.</summary>
        public static string GetConnectionStr(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return GetConnectionStr();
            }
            // The builder quotes the path when needed, so spaces or semicolons in it do not break
            // the connection string.
            return new SQLiteConnectionStringBuilder { DataSource = filePath }.ConnectionString;
        }

        private static SQLiteCommand Command(SQLiteConnection conn, SQLiteTransaction tran, string sql, SQLiteParameter[] para)
        {
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
                if (pragma != null)
                {
                    using (SQLiteCommand pc = new SQLiteCommand(pragma, conn))
                    {
                        pc.ExecuteNonQuery();
                    }
                }
            }
            SQLiteCommand cmd = new SQLiteCommand(sql, conn, tran);
            if (para != null)
            {
                cmd.Parameters.AddRange(para);
            }
            return cmd;
        }

        public static DataSet ExecuteDataset(string sql)
        {
            return ExecuteDataset(GetConnectionStr(), CommandType.Text, sql, null);
        }

        public static DataSet ExecuteDataset(string connStr, CommandType type, string sql)
        {
            return ExecuteDataset(connStr, type, sql, null);
        }

        public static DataSet ExecuteDataset(string connStr, CommandType type, string sql, SQLiteParameter[] para)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connStr))
            using (SQLiteCommand cmd = Command(conn, null, sql, para))
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
            {
                DataSet ds = new DataSet();
                // The adapter leaves the already-open connection open for the using to close; a
                // script with several SELECTs gives one DataTable per result set.
                adapter.Fill(ds);
                return ds;
            }
        }

        public static int ExecuteNonQuery(string sql)
        {
            if (sql.TrimStart().StartsWith("PRAGMA", StringComparison.OrdinalIgnoreCase))
            {
                pragma = sql;
            }
            return ExecuteNonQuery(GetConnectionStr(), CommandType.Text, sql, null);
        }

        public static int ExecuteNonQuery(string connStr, CommandType type, string sql)
        {
            return ExecuteNonQuery(connStr, type, sql, null);
        }

        public static int ExecuteNonQuery(string connStr, CommandType type, string sql, SQLiteParameter[] para)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connStr))
            using (SQLiteCommand cmd = Command(conn, null, sql, para))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public static int ExecuteNonQuery(SQLiteTransaction tran, CommandType type, string sql, SQLiteParameter[] para)
        {
            // The caller keeps ownership of the transaction and its connection, and must commit or
            // roll back.
            using (SQLiteCommand cmd = Command(tran.Connection, tran, sql, para))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public static object ExecuteScalar(string sql)
        {
            return ExecuteScalar(GetConnectionStr(), CommandType.Text, sql, null);
        }

        public static object ExecuteScalar(string connStr, CommandType type, string sql, SQLiteParameter[] para)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connStr))
            using (SQLiteCommand cmd = Command(conn, null, sql, para))
            {
                // Gives the first column of the first row, null when no row comes back, and DBNull
                // for a NULL value.
                return cmd.ExecuteScalar();
            }
        }
    }
}
