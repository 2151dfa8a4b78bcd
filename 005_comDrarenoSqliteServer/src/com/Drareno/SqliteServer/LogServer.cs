/*
 * Keeps one row per LogType in the Log table, identified by its Model column, whose Value holds a
 * comma-separated list of IDs recorded for that type. Save appends IDs to that row, creating the
 * row when there is none, and GetEntity reads it back. ClearLog deletes the rows of three delete
 * types. PicklistServer.GetLogType turns the enum into the string stored in Model, and every query
 * matches rows by that string. Failures are logged through TxtLog and become null, false or 0.
 */
using com.Drareno.Model;
using com.Drareno.Logging;
using System;
using System.Data;
using System.Data.SQLite;

namespace com.Drareno.SqliteServer
{
    public class LogServer
    {
        public LogServer() { }

        /// <summary>
        /// 获取最后删除 便帖或提醒ID 的操作记录
        /// </summary>
        public LogModel GetEntity(LogType logType)
        {
            try
            {
                // Rows are matched on the string form of the log type; if several match, only the
                // first is used.
                string strSql = "SELECT * FROM Log WHERE Model=@Model";
                SQLiteParameter[] parameters = {
                                                    new SQLiteParameter("@Model", PicklistServer.GetLogType(logType))
                                      };
                DataTable dt = SQLiteHelper.ExecuteDataset(SQLiteHelper.GetConnectionStr(), CommandType.Text, strSql, parameters).Tables[0];
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Columns are passed as Model, Operation, Value and Description, the same
                    // order Insert writes them.
                    LogModel model = new LogModel(dt.Rows[0]["Model"].ToString(), dt.Rows[0]["Operation"].ToString(), dt.Rows[0]["Value"].ToString(), dt.Rows[0]["Description"].ToString());
                    return model;
                }
                // Null is returned both when the type has no row and after an error.
                return null;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "GetEntity" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 是否存在
        /// </summary>
        private bool Exist(LogType type)
        {
            try
            {
                LogModel model = GetEntity(type);
                // A row with an empty Model counts as absent. Because GetEntity catches its own
                // errors, a database failure also reads as false.
                if (model != null && !string.IsNullOrEmpty(model.Model))
                {
                    return true;
                }
                else
                { return false; }
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "下载却" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Appends IDs to the stored list for logType, joined with a comma. For example, a stored
        /// Value "3,5" plus IDs "8" becomes "3,5,8". With no row yet, a new row holds IDs as given.
        /// Returns the written row count, or 0 after a logged error.
        /// </summary>
        public int Save(string IDs, LogType logType)
        {
            try
            {
                LogModel model = null;
                // Exist calls GetEntity itself, so on this path the row is queried twice.
                if (Exist(logType))
                {
                    model = GetEntity(logType);
                    model.Value = model.Value + "," + IDs;
                }
                else
                {
                    // A new row has empty Operation and Description; only Model and Value carry
                    // data.
                    model = new LogModel(PicklistServer.GetLogType(logType), string.Empty, IDs, string.Empty);
                }
                // Checked again rather than reusing the first answer; nothing has been written in
                // between, so an existing row is updated and a missing one inserted, which keeps
                // one row per type.
                if (Exist(logType))
                {
                    return Update(model);                
                }
                return Insert(model);
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "Save"  + ex.Message);
                return 0;
            }

        }

        /// <summary>
        /// 插入
        /// </summary>

        private int Insert(LogModel logModel)
        {
            try
            {
                // Reached only from Save when the type has no row yet.
                string strSql = "INSERT INTO Log(Model,Operation,Value,Description) VALUES (@Model,@Operation,@Value,@Description)";
                SQLiteParameter[] parameters = {                               
                                                    new SQLiteParameter("@Model",logModel.Model),
                                                    new SQLiteParameter("@Operation",logModel.Operation),
                                                    new SQLiteParameter("@Value",logModel.Value),
                                                    new SQLiteParameter("@Description",logModel.Description)
                                      };
                return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, strSql, parameters);

            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "Insert" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        private int Update(LogModel logModel)
        {
            try
            {
                // There is one row per log type, so the row is found by its Model.
                string strSql = "UPDATE Log SET Model=@Model,Operation=@Operation,Value=@Value,Description=@Description WHERE Model=@Model";
                // Model is both set and matched with the same value, so it never changes; only
                // Operation, Value and Description are rewritten.
                SQLiteParameter[] parameters = {
                                                    new SQLiteParameter("@Model",logModel.Model),
                                                    new SQLiteParameter("@Operation",logModel.Operation),
                                                    new SQLiteParameter("@Value",logModel.Value),
                                                    new SQLiteParameter("@Description",logModel.Description)
                                      };
                return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, strSql, parameters);
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "Update" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Deletes the log row of that type; when there is none, model stays null, and the
        /// exception is logged.
        /// </summary>
        private void ClearTable(LogType logType)
        {
            try
            {
                LogModel model = null;
                if (Exist(logType))
                {
                    model = GetEntity(logType);
                }
                // Deletes that log type's row.
                string strSql = "DELETE FROM Log WHERE Model=@Model";
                SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, strSql, new SQLiteParameter[] { new SQLiteParameter("@Model", model.Model) });
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "ClearTable" + ex.Message);
            }
        }

        /// <summary>
        ///清空日志
        /// </summary>
        public void ClearLog()
        {
            // Each type is cleared in its own call with its own try/catch, so a missing row for
            // one type does not stop the others from being deleted.
            ClearTable(LogType.MemoboardDelete);
            ClearTable(LogType.NoteDelete);
            ClearTable(LogType.ReminderDelete);
        }
    }
}
