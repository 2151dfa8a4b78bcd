/*
 * Reads the default date format and the default time format from the DateTimeFormat table, each
 * returned as a model built from the first matching row. Both methods run the same parameterized
 * query and differ only in the IsTimeFormat flag: false for the date format, true for the time
 * format. When no row matches or any step throws, they log the error and return null.
 */
using System;
using System.Data;
using System.Data.SQLite;
using com.Drareno.Model;
using com.Drareno.Logging;

namespace com.Drareno.SqliteServer
{
    /// <summary>
    /// Looks up the default date and time format rows in the DateTimeFormat table.
    /// </summary>
    public class DateTimeFormatServer
    {
        /// <summary>
        /// The class holds no fields, so one instance can serve both lookups in any order.
        /// </summary>
        public DateTimeFormatServer() { }

        public DateTimeFormatModel GetDefaultDateFormat()
        {
            try
            {
                // Errors end up as null.
                string strSql = "SELECT * FROM DateTimeFormat WHERE IsDefault=@IsDefault AND IsTimeFormat=@IsTimeFormat";
                // IsDefault true with IsTimeFormat false picks the default date format rather than
                // the time format.
                SQLiteParameter[] parameters = {
                                      new SQLiteParameter("@IsDefault", true),
                                      new SQLiteParameter("@IsTimeFormat", false)
                                  };
                DataTable dt = SQLiteHelper.ExecuteDataset(SQLiteHelper.GetConnectionStr(), CommandType.Text, strSql, parameters).Tables[0];
                // Only the first matching row is returned; null means no match or an error.
                if (dt != null && dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    // Convert.ToInt32 and Convert.ToBoolean throw on a DBNull ID or flag column,
                    // which sends control to the catch and yields null.
                    DateTimeFormatModel model = new DateTimeFormatModel(Convert.ToInt32(dr["ID"]),
                                                                       dr["Format"].ToString(),
                                                                       Convert.ToBoolean(dr["IsDefault"]),
                                                                       Convert.ToBoolean(dr["IsTimeFormat"]));
                    return model;
                }
                return null;
            }
            catch (Exception ex)
            {
                // After logging at Error severity, null is returned, so callers see a failure the
                // same way as a missing row.
                TxtLog.AsynLog(LogSeverity.Error, "DateFormatServer   GetDefaultDateFormat" + ex.Message);
                return null;
            }
        }

        public DateTimeFormatModel GetDefaultTimeFormat()
        {
            try
            {
                // The query returns the first row that is default and has the given IsTimeFormat
                // flag.
                string strSql = "SELECT * FROM DateTimeFormat WHERE IsDefault=@IsDefault AND IsTimeFormat=@IsTimeFormat";
                // IsTimeFormat is true here, so only rows flagged as both default and a time
                // format match.
                SQLiteParameter[] parameters = {
                                      new SQLiteParameter("@IsDefault", true),
                                      new SQLiteParameter("@IsTimeFormat", true)
                                  };
                // The query has no ORDER BY, so if several rows are marked default, which one is
                // first depends on the order the table yields.
                DataTable dt = SQLiteHelper.ExecuteDataset(SQLiteHelper.GetConnectionStr(), CommandType.Text, strSql, parameters).Tables[0];
                if (dt != null && dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    DateTimeFormatModel model = new DateTimeFormatModel(Convert.ToInt32(dr["ID"]),
                                                                       dr["Format"].ToString(),
                                                                       Convert.ToBoolean(dr["IsDefault"]),
                                                                       Convert.ToBoolean(dr["IsTimeFormat"]));
                    return model;
                }
                return null;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "DateFormatServer   GetDefaultTimeFormat" + ex.Message);
                return null;
            }
        }
    }
}
