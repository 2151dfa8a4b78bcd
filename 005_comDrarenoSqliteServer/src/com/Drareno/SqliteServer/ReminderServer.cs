/*
 * Reads and writes rows of the Reminder table in an SQLite database and maps each row to or from a
 * ReminderModel. Readers build a query, run it through SQLiteHelper on the default connection or
 * on one built from a given path, and convert stored times with
 * DateTimeConverter.GreenwishTime2LocalTime. They also turn the stored RepeatType index into a
 * picklist model through PicklistServer. Writers reverse both steps, storing
 * LocalTime2GreenwishTime values and RepeatType.Index, and after each successful write or delete
 * they call ReminderList. Every failure is logged through TxtLog and becomes null for readers and
 * 0 for writers, so callers cannot tell an error from an empty result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using com.Drareno.Model;
using com.Drareno.Logging;
using com.Drareno.Utility;

namespace com.Drareno.SqliteServer
{
    /// <summary>
    /// Holds no fields, so instances can be created freely and every call stands alone. Reads,
    /// updates and deletes all select rows by NoteID rather than by the reminder's own ID, and the
    /// single-note reader maps only the first match.
    /// </summary>
    public class ReminderServer
    {
        public ReminderServer() { }

        /// <summary>
        /// GReminderModel
        /// </summary>
        /// <param name="NoteID"></param>
        /// <returns></returns>
        public ReminderModel GReminderModel(Guid NoteID)
        {
            // The empty path makes the overload below use SQLiteHelper's default connection.
            return GReminderModel(string.Empty, NoteID);
        }

        public ReminderModel GReminderModel(string dbpath, Guid NoteID)
        {
            try
            {
                string sql = string.Empty;
                // Guid.ToString() gives the hyphenated lowercase form, and Insert writes NoteID
                // with that same call, so this text comparison matches stored rows.
                sql = "Select * From Reminder Where  NoteID ='" + NoteID.ToString() + "' ";
                DataTable dt = null;
                // A null or empty dbpath selects the default database; any other value is turned
                // into a connection string by SQLiteHelper.GetConnectionStr.
                if (string.IsNullOrEmpty(dbpath))
                {
                    dt = SQLiteHelper.ExecuteDataset(sql).Tables[0];
                }
                else
                {
                    dt = SQLiteHelper.ExecuteDataset(SQLiteHelper.GetConnectionStr(dbpath), CommandType.Text, sql).Tables[0];
                }
                // Only Rows[0] is mapped. Any further rows for the same NoteID are ignored.
                if (dt != null && dt.Rows.Count > 0)
                {
                    ReminderModel model = new ReminderModel();
                    // Each column is read through ToString and then parsed. A value that fails to
                    // parse throws, and the catch below turns the whole call into null.
                    model.ID = new Guid(dt.Rows[0]["ID"].ToString());
                    model.NoteID = new Guid(dt.Rows[0]["NoteID"].ToString());
                    // Stored times are kept in Greenwish form and converted back to local time
                    // here. Insert and Update apply the reverse conversion when writing.
                    model.ReminderTime = DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dt.Rows[0]["ReminderTime"].ToString()));
                    model.IsRepeat = Convert.ToBoolean(dt.Rows[0]["IsRepeat"].ToString());
                    model.IsShowMessage = Convert.ToBoolean(dt.Rows[0]["IsShowMessage"].ToString());
                    model.RepeatTime = dt.Rows[0]["RepeatTime"].ToString();
                    // Insert and Update store RepeatType.Index, so this lookup with the "Reminder"
                    // and "RepeatType" keys is the other half of that round trip.
                    model.RepeatType = PicklistServer.GPicklistModel(Convert.ToInt32(dt.Rows[0]["RepeatType"].ToString()), "Reminder", "RepeatType");//数据库存储的Index，统一转换为Model
                    model.Sound = dt.Rows[0]["Sound"].ToString();
                    model.IsRepeatSound = Convert.ToBoolean(dt.Rows[0]["IsRepeatSound"].ToString());
                    model.SoundRepeatTimes = Convert.ToInt32(dt.Rows[0]["SoundRepeatTimes"].ToString());
                    model.EarlierTime = dt.Rows[0]["EarlierTime"].ToString();
                    model.IsSnooze = Convert.ToBoolean(dt.Rows[0]["IsSnooze"].ToString());
                    // SnoozeReminderTime skips the Greenwish conversion, matching Insert and
                    // Update, which also write it unconverted.
                    model.SnoozeReminderTime = Convert.ToDateTime(dt.Rows[0]["SnoozeReminderTime"].ToString());
                    model.IsPlaySound = Convert.ToBoolean(dt.Rows[0]["IsPlaySound"].ToString());
                    model.IsTrash = Convert.ToBoolean(dt.Rows[0]["IsTrash"].ToString());
                    model.IsLaunch = Convert.ToBoolean(dt.Rows[0]["IsLaunch"].ToString());
                    model.Launch = dt.Rows[0]["Launch"].ToString();
                    model.CreateTime = DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dt.Rows[0]["CreateTime"].ToString()));
                    model.ModifyTime = DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dt.Rows[0]["ModifyTime"].ToString()));
                    return model;
                }
                else
                {
                    // Null here means no reminder row exists for the note.
                    return null;
                }
            }
            catch (Exception ex)
            {
                // An exception also yields null, the same value as a missing row.
                TxtLog.AsynLog(LogSeverity.Error, "ReminderServer GReminderModel：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// GetAllRemindersForOveral
        /// </summary>
        /// <param name="dbpath"></param>
        /// <returns></returns>
        public List<ReminderModel> GetAllReminder(string dbpath)
        {
            try
            {
                string sql = string.Empty;
                // No filter is applied, so trashed reminders are included, unlike in
                // GNoteModelsReminder.
                sql = "Select * From Reminder ";
                DataTable dt = null;
                if (string.IsNullOrEmpty(dbpath))
                {
                    dt = SQLiteHelper.ExecuteDataset(sql).Tables[0];
                }
                else
                {
                    dt = SQLiteHelper.ExecuteDataset(SQLiteHelper.GetConnectionStr(dbpath), CommandType.Text, sql).Tables[0];
                }
                // The list is created before the row check, so an empty table returns an empty
                // list. Null comes only from the catch.
                List<ReminderModel> list = new List<ReminderModel>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    // A single row that fails to convert throws out of this loop, and the whole
                    // call then returns null instead of a partial list.
                    foreach (DataRow item in dt.Rows)
                    {
                        ReminderModel model = new ReminderModel();
                        model.ID = new Guid(item["ID"].ToString());
                        model.NoteID = new Guid(item["NoteID"].ToString());
                        model.ReminderTime = DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(item["ReminderTime"].ToString()));
                        model.IsRepeat = Convert.ToBoolean(item["IsRepeat"].ToString());
                        model.IsShowMessage = Convert.ToBoolean(item["IsShowMessage"].ToString());
                        model.RepeatTime = item["RepeatTime"].ToString();
                        model.RepeatType = PicklistServer.GPicklistModel(Convert.ToInt32(item["RepeatType"].ToString()), "Reminder", "RepeatType");//数据库存储的Index，统一转换为Model
                        model.Sound = item["Sound"].ToString();
                        model.IsRepeatSound = Convert.ToBoolean(item["IsRepeatSound"].ToString());
                        model.SoundRepeatTimes = Convert.ToInt32(item["SoundRepeatTimes"].ToString());
                        model.EarlierTime = item["EarlierTime"].ToString();
                        model.IsSnooze = Convert.ToBoolean(item["IsSnooze"].ToString());
                        model.SnoozeReminderTime = Convert.ToDateTime(item["SnoozeReminderTime"].ToString());
                        model.IsPlaySound = Convert.ToBoolean(item["IsPlaySound"].ToString());
                        model.IsTrash = Convert.ToBoolean(item["IsTrash"].ToString());
                        model.IsLaunch = Convert.ToBoolean(item["IsLaunch"].ToString());
                        model.Launch = item["Launch"].ToString();
                        model.CreateTime = DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(item["CreateTime"].ToString()));
                        model.ModifyTime = DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(item["ModifyTime"].ToString()));
                        list.Add(model);
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "ReminderServer GetAllReminder：" + ex.Message);
                // Null signals failure, as distinct from the empty list returned above.
                return null;
            }
        }

        /// <summary>
        /// GNoteModelsReminder
        /// </summary>
        /// <param name="NotesId"></param>
        /// <returns></returns>
        public List<ReminderModel> GNoteModelsReminder(List<Guid> NotesId)
        {
            try
            {
                string sql = string.Empty;
                // For two ids a and b, string.Join builds NoteID IN ('a','b'). IsTrash=0 drops
                // trashed reminders. A null NotesId makes string.Join throw, so the method returns
                // null.
                sql = "Select * From Reminder Where NoteID IN ('" + string.Join("','", NotesId) + "') AND IsTrash=0";
                DataTable dt = null;
                // There is no path overload: this query always runs on the default connection.
                dt = SQLiteHelper.ExecuteDataset(sql).Tables[0];
                List<ReminderModel> list = new List<ReminderModel>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow item in dt.Rows)
                    {
                        ReminderModel model = new ReminderModel();
                        model.ID = new Guid(item["ID"].ToString());
                        model.NoteID = new Guid(item["NoteID"].ToString());
                        model.ReminderTime = DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(item["ReminderTime"].ToString()));
                        model.IsRepeat = Convert.ToBoolean(item["IsRepeat"].ToString());
                        model.IsShowMessage = Convert.ToBoolean(item["IsShowMessage"].ToString());
                        model.RepeatTime = item["RepeatTime"].ToString();
                        model.RepeatType = PicklistServer.GPicklistModel(Convert.ToInt32(item["RepeatType"].ToString()), "Reminder", "RepeatType");//数据库存储的Index，统一转换为Model
                        model.Sound = item["Sound"].ToString();
                        model.IsRepeatSound = Convert.ToBoolean(item["IsRepeatSound"].ToString());
                        model.SoundRepeatTimes = Convert.ToInt32(item["SoundRepeatTimes"].ToString());
                        model.EarlierTime = item["EarlierTime"].ToString();
                        // Here the column object is passed straight to Convert.ToBoolean, without
                        // going through ToString first.
                        model.IsSnooze = Convert.ToBoolean(item["IsSnooze"]);
                        model.SnoozeReminderTime = Convert.ToDateTime(item["SnoozeReminderTime"].ToString());
                        model.IsPlaySound = Convert.ToBoolean(item["IsPlaySound"].ToString());
                        model.IsTrash = Convert.ToBoolean(item["IsTrash"].ToString());
                        model.IsLaunch = Convert.ToBoolean(item["IsLaunch"].ToString());
                        model.Launch = item["Launch"].ToString();
                        model.CreateTime = DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(item["CreateTime"].ToString()));
                        model.ModifyTime = DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(item["ModifyTime"].ToString()));
                        list.Add(model);
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "ReminderServer GNoteModelsReminder：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// SaveDatatoDb
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public int SaveDatatoDb(ReminderModel info)
        {
            // The note is flagged as having a reminder before the reminder row is written. The
            // flag stays set even if the write then returns 0. NoteServer errors are not caught
            // here.
            NoteServer noteServer = new NoteServer();
            noteServer.UpdateHasReminder(true, info.NoteID);
            int rowCount = 0;
            // IsExist also returns false when its own query fails, and in that case the code goes
            // on to Insert.
            if (IsExist(info.NoteID))
            {
                // Overload resolution picks the private Update(ReminderModel), which always uses
                // the default connection.
                rowCount = Update(info);
            }
            else
            {
                rowCount = Insert(info);
            }
            return rowCount;
        }

        /// <summary>
        /// The argument is a NoteID, not a reminder ID. It is checked against the default database
        /// only.
        /// </summary>
        private bool IsExist(Guid id)
        {
            try
            {
                string strSql = "Select * From Reminder Where  NoteID ='" + id.ToString() + "' ";
                DataTable dt = SQLiteHelper.ExecuteDataset(strSql).Tables[0];
                if (dt != null && dt.Rows.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "CategorysServer IsExist：" + ex.Message);
                // Errors count as "not found", which sends SaveDatatoDb down the insert path.
                return false;
            }
        }

        /// <summary>
        /// Insert
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public int Insert(ReminderModel info)
        {
            // A null transaction and an empty connection string select the default connection.
            return Insert(null, string.Empty, info);
        }

        public int Insert(System.Data.SQLite.SQLiteTransaction tran, ReminderModel info)
        {
            return Insert(tran, string.Empty, info);
        }

        /// <summary>
        /// Connection choice works as follows. With a transaction, it is used and constr is
        /// ignored. With no transaction and an empty constr, the default connection is used.
        /// Otherwise the connection string comes from GetConnectionStr(constr). Committing or
        /// rolling back a passed transaction is left to the caller.
        /// </summary>
        public int Insert(System.Data.SQLite.SQLiteTransaction tran, string constr, ReminderModel info)
        {
            try
            {
                int rowCount = 0;
                string sql = "Insert Into Reminder(ID,NoteID,ReminderTime,IsRepeat,RepeatTime,RepeatType,IsShowMessage,EarlierTime,IsSnooze,SnoozeReminderTime,IsPlaySound,Sound,IsRepeatSound,SoundRepeatTimes,IsLaunch,Launch,IsTrash,CreateTime,ModifyTime)"
                + " Values(@ID,@NoteID,@ReminderTime,@IsRepeat,@RepeatTime,@RepeatType,@IsShowMessage,@EarlierTime,@IsSnooze,@SnoozeReminderTime,@IsPlaySound,@Sound,@IsRepeatSound,@SoundRepeatTimes,@IsLaunch,@Launch,@IsTrash,@CreateTime,@ModifyTime)";
                // Parameters are bound by name, so their order need not follow the column list.
                SQLiteParameter[] parameters = new SQLiteParameter[]{
                    new SQLiteParameter("@ID",info.ID.ToString()),
                    new SQLiteParameter("@NoteID",info.NoteID.ToString()),
                    new SQLiteParameter("@ReminderTime",DateTimeConverter.LocalTime2GreenwishTime(info.ReminderTime)),
                    new SQLiteParameter("@IsRepeat",info.IsRepeat),
                    new SQLiteParameter("@RepeatTime",info.RepeatTime),
                    new SQLiteParameter("@RepeatType",info.RepeatType.Index),
                    new SQLiteParameter("@IsShowMessage",info.IsShowMessage),
                    new SQLiteParameter("@EarlierTime",info.EarlierTime),
                    new SQLiteParameter("@IsSnooze",info.IsSnooze),
                    new SQLiteParameter("@SnoozeReminderTime",info.SnoozeReminderTime),
                    new SQLiteParameter("@IsPlaySound",info.IsPlaySound),
                    new SQLiteParameter("@Sound",info.Sound),
                    new SQLiteParameter("@IsRepeatSound",info.IsRepeatSound),
                    new SQLiteParameter("@SoundRepeatTimes",info.SoundRepeatTimes),
                    new SQLiteParameter("@IsLaunch",info.IsLaunch),
                    new SQLiteParameter("@Launch",info.Launch),
                    new SQLiteParameter("@IsTrash",info.IsTrash),
                    new SQLiteParameter("@CreateTime",DateTimeConverter.LocalTime2GreenwishTime(DateTime.Now)),
                    new SQLiteParameter("@ModifyTime",DateTimeConverter.LocalTime2GreenwishTime(DateTime.Now))
                };
                if (tran == null)
                {
                    if (string.IsNullOrEmpty(constr))
                    {
                        rowCount = SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, sql, parameters);
                    }
                    else
                    {
                        rowCount = SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(constr), CommandType.Text, sql, parameters);
                    }
                }
                else
                {
                    rowCount = SQLiteHelper.ExecuteNonQuery(tran, CommandType.Text, sql, parameters);
                }
                // ReminderList.Add runs after any completed statement, even one that reports 0
                // rows. It is skipped only when an exception is thrown.
                ReminderList.Add(info.NoteID);
                return rowCount;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "ReminderServer Insert：" + ex.Message);
                // 0 is returned on failure, the same value as a statement that matched nothing.
                return 0;
            }
        }

        /// <summary>
        /// Used by SaveDatatoDb. It runs the same statement as the public overload but always on
        /// the default connection. ID and CreateTime are never changed.
        /// </summary>
        private int Update(ReminderModel info)
        {
            try
            {
                int rowCount = 0;
                string sql = "UPDATE Reminder SET ReminderTime=@ReminderTime,IsRepeat=@IsRepeat,RepeatTime=@RepeatTime,"
                    + "RepeatType=@RepeatType,IsShowMessage=@IsShowMessage,"
                    + "EarlierTime=@EarlierTime,IsSnooze=@IsSnooze,SnoozeReminderTime=@SnoozeReminderTime,IsPlaySound=@IsPlaySound,Sound=@Sound,"
                    + "IsRepeatSound=@IsRepeatSound,SoundRepeatTimes=@SoundRepeatTimes,IsLaunch=@IsLaunch,Launch=@Launch,"
                    + "IsTrash=@IsTrash,ModifyTime=@ModifyTime WHERE NoteID=@NoteID ";
                SQLiteParameter[] parameters = new SQLiteParameter[]{
                    new SQLiteParameter("@ReminderTime",DateTimeConverter.LocalTime2GreenwishTime(info.ReminderTime)),
                    new SQLiteParameter("@IsRepeat",info.IsRepeat),
                    new SQLiteParameter("@RepeatTime",info.RepeatTime),
                    new SQLiteParameter("@RepeatType",info.RepeatType.Index),
                    new SQLiteParameter("@IsShowMessage",info.IsShowMessage),
                    new SQLiteParameter("@EarlierTime",info.EarlierTime),
                    new SQLiteParameter("@IsSnooze",info.IsSnooze),
                    new SQLiteParameter("@SnoozeReminderTime",info.SnoozeReminderTime),
                    new SQLiteParameter("@IsPlaySound",info.IsPlaySound),
                    new SQLiteParameter("@Sound",info.Sound),
                    new SQLiteParameter("@IsRepeatSound",info.IsRepeatSound),
                    new SQLiteParameter("@SoundRepeatTimes",info.SoundRepeatTimes),
                    new SQLiteParameter("@IsLaunch",info.IsLaunch),
                    new SQLiteParameter("@Launch",info.Launch),
                    new SQLiteParameter("@IsTrash",info.IsTrash),
                    new SQLiteParameter("@ModifyTime",DateTimeConverter.LocalTime2GreenwishTime(DateTime.Now)),
                    new SQLiteParameter("@NoteID",info.NoteID.ToString())
                };
                rowCount = SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, sql, parameters);
                // This overload notifies ReminderList.Update, while the public transactional
                // overload calls ReminderList.Add.
                ReminderList.Update(info.NoteID);
                return rowCount;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "ReminderServer Update：" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public int Update(System.Data.SQLite.SQLiteTransaction tran, ReminderModel info)
        {
            // A null transaction runs on the default connection. Otherwise the caller's
            // transaction is used and its commit is left to the caller.
            try
            {
                string sql = "UPDATE Reminder SET ReminderTime=@ReminderTime,IsRepeat=@IsRepeat,RepeatTime=@RepeatTime,"
                    + "RepeatType=@RepeatType,IsShowMessage=@IsShowMessage,"
                    + "EarlierTime=@EarlierTime,IsSnooze=@IsSnooze,SnoozeReminderTime=@SnoozeReminderTime,IsPlaySound=@IsPlaySound,Sound=@Sound,"
                    + "IsRepeatSound=@IsRepeatSound,SoundRepeatTimes=@SoundRepeatTimes,IsLaunch=@IsLaunch,Launch=@Launch,"
                    + "IsTrash=@IsTrash,ModifyTime=@ModifyTime WHERE NoteID=@NoteID ";
                SQLiteParameter[] parameters = new SQLiteParameter[]{
                    new SQLiteParameter("@ReminderTime",DateTimeConverter.LocalTime2GreenwishTime(info.ReminderTime)),
                    new SQLiteParameter("@IsRepeat",info.IsRepeat),
                    new SQLiteParameter("@RepeatTime",info.RepeatTime),
                    new SQLiteParameter("@RepeatType",info.RepeatType.Index),
                    new SQLiteParameter("@IsShowMessage",info.IsShowMessage),
                    new SQLiteParameter("@EarlierTime",info.EarlierTime),
                    new SQLiteParameter("@IsSnooze",info.IsSnooze),
                    new SQLiteParameter("@SnoozeReminderTime",info.SnoozeReminderTime),
                    new SQLiteParameter("@IsPlaySound",info.IsPlaySound),
                    new SQLiteParameter("@Sound",info.Sound),
                    new SQLiteParameter("@IsRepeatSound",info.IsRepeatSound),
                    new SQLiteParameter("@SoundRepeatTimes",info.SoundRepeatTimes),
                    new SQLiteParameter("@IsLaunch",info.IsLaunch),
                    new SQLiteParameter("@Launch",info.Launch),
                    new SQLiteParameter("@IsTrash",info.IsTrash),
                    new SQLiteParameter("@ModifyTime",DateTimeConverter.LocalTime2GreenwishTime(DateTime.Now)),
                    new SQLiteParameter("@NoteID",info.NoteID.ToString())
                };
                int rowCount = 0;
                if (tran == null)
                {
                    rowCount = SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, sql, parameters);
                }
                else
                {
                    rowCount = SQLiteHelper.ExecuteNonQuery(tran, CommandType.Text, sql, parameters);
                }
                // Called after the statement whatever the row count, as in Insert.
                ReminderList.Add(info.NoteID);
                return rowCount;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "ReminderServer Update：" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int Delete(Guid id)
        {
            try
            {
                // Matching on NoteID removes every reminder row of that note from the default
                // database.
                string strsql = "Delete From Reminder Where NoteID ='" + id.ToString() + "'";
                // rowCount is the number of rows deleted. A note with no reminder returns 0 with no
                // error.
                int rowCount = SQLiteHelper.ExecuteNonQuery(strsql);
                // The log write has its own try with an empty catch. A logging failure therefore
                // cannot stop the ReminderList.Delete call or change the returned count.
                try
                {
                    LogServer logserver = new LogServer();
                    logserver.Save(id.ToString(), LogType.ReminderDelete);
                }
                catch { }

                // Runs only after the delete statement has completed without an exception.
                ReminderList.Delete(id);
                return rowCount;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "ReminderServer Delete：" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Delete ,批量删除所有Note的Reminder
        /// </summary>
        /// <param name="IDs">Note的ID</param>
        /// <returns></returns>
        public int Delete(List<Guid> IDs, string filePath)
        {
            try
            {
                // For ids a and b this yields a','b, which the quotes around it turn into
                // ('a','b').
                string NoteIDs = string.Join("','", IDs);
                string strsql = "Delete From Reminder Where NoteID IN ('" + NoteIDs + "')";
                // filePath is passed to GetConnectionStr as given, even when empty, instead of
                // branching as the other methods do.
                int rowCount = SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(filePath), CommandType.Text, strsql);
                // The deletion is logged only when filePath is empty. The ids are joined with
                // commas into one entry.
                if (string.IsNullOrEmpty(filePath))
                {
                    // This log call is not wrapped. A failure here reaches the outer catch after
                    // the rows are already deleted, so the method returns 0 and skips
                    // ReminderList.Init.
                    LogServer logserver = new LogServer();
                    logserver.Save(string.Join(",", IDs), LogType.ReminderDelete);
                }
                // The whole ReminderList is reinitialised here instead of removing each id one by
                // one.
                ReminderList.Init();
                return rowCount;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "ReminderServer Delete：" + ex.Message);
                return 0;
            }
        }
    }
}
