/*
 * Copies memoboards, their notes and the notes' reminders between the current database and a
 * separate SQLite file given by path. Export2DB reads records for chosen memo IDs and writes them
 * to the file in one transaction, and ExportAll2DB feeds it every memo ID. Import2DB merges a file
 * into the current database. Sync first removes logged deletions from the file and then merges in
 * both directions. Merging matches records by ID and compares ModifyTime, so the later edit wins
 * and a record known to only one side is inserted into the other. Notes flagged IsLock get Content
 * and Rtf DES-encrypted before writing when the user has a password.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using com.Drareno.Logging;
using com.Drareno.Model;
using com.Drareno.Utility;

namespace com.Drareno.SqliteServer
{
    /// <summary>
    ///     备份/还原
    /// </summary>
    public class BackupControler
    {
        /// <summary>
        /// 导出所有Memo到DB
        /// </summary>
        public static void ExportAll2DB(bool isHaveLock, string filepath)
        {
            try
            {
                // The two special memo IDs go in first, ahead of the IDs of every memoboard, so
                // desktop and top-level notes are exported alongside ordinary boards.
                List<Guid> pidList = new List<Guid>();
                pidList.Add(PicklistServer.GetSpecialMemoID(SpecialMemoType.Desktop));
                pidList.Add(PicklistServer.GetSpecialMemoID(SpecialMemoType.TopLevel));

                MemoboardServer memoServer = new MemoboardServer();
                // Only the IDs are kept from this list; Export2DB fetches the full memo records
                // again through GetEntity.
                var memoList = memoServer.GetAllEntity(string.Empty);
                pidList.AddRange(memoList.Select(p => p.ID).ToList());

                // isHaveLock and filepath are passed through unchanged; this method adds no
                // filtering of its own.
                Export2DB(pidList, isHaveLock, filepath);
            }
            catch (Exception ex)
            {
                //记录到日志当中去
                TxtLog.AsynLog(LogSeverity.Error, "BackupControler.ExportAll2DB出错：" + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// 导出所有Memo到DB
        /// </summary>
        public static void Export2DB(List<Guid> Pid, bool isHaveLock, string filepath)
        {
            // Every read from the source finishes before the connection to filepath is opened, so
            // the transaction below only writes.
            try
            {
                NoteTable noteTable = NoteTable.Instance();
                // ExportDB is called on the target path before any connection to it is opened or
                // any row is inserted.
                noteTable.ExportDB(filepath);

                MemoboardServer memoServer = new MemoboardServer();
                var memoList = memoServer.GetEntity(Pid);

                NoteServer dataServer = new NoteServer();
                // isHaveLock is handed to GMemoboardModelNotes as is, so which notes come back for
                // the chosen memos is decided there.
                var dataList = dataServer.GMemoboardModelNotes(Pid, isHaveLock);

                ReminderServer remindeServer = new ReminderServer();
                // Reminder lookup is keyed on the exported notes' IDs, so reminders of notes left
                // out of dataList are not exported either.
                var reminderList = remindeServer.GNoteModelsReminder(dataList.Select(p => p.ID).ToList());

                SQLiteConnection conn = new SQLiteConnection(SQLiteHelper.GetConnectionStr(filepath));
                conn.Open();
                // All three tables are written under one transaction on the file, so on failure
                // the rollback removes any rows already inserted.
                SQLiteTransaction tran = conn.BeginTransaction();
                try
                {
                    // Memos go first, then notes, then reminders, following how the records were
                    // fetched: notes by memo ID and reminders by note ID.
                    foreach (var memo in memoList)
                    {
                        //Memo数据
                        memoServer.Insert(tran, string.Empty, memo);
                    }

                    foreach (var data in dataList)
                    {
                        //Data数据
                        dataServer.Insert(tran, string.Empty, data);
                    }

                    foreach (var reminder in reminderList)
                    {
                        //Reminder数据
                        remindeServer.Insert(tran, string.Empty, reminder);
                    }

                    tran.Commit();
                    conn.Close();
                }
                catch (Exception ex)
                {
                    // After rollback the error is logged here and, once rethrown, logged again by
                    // the outer catch.
                    tran.Rollback();
                    conn.Close();
                    //记录到日志当中去
                    TxtLog.AsynLog(LogSeverity.Error, "BackupControler.Export2DB" + ex.Message);
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                //记录到日志当中去
                TxtLog.AsynLog(LogSeverity.Error, "BackupControler.Export2DB" + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// 从DB导入Memo
        /// </summary>
        public static void Import2DB(string filepath)
        {
            // Merges the file into the current database only; current records the file lacks are
            // kept, and nothing is written back to the file.
            try
            {
                MemoboardServer memoServer = new MemoboardServer();
                NoteServer dataServer = new NoteServer();
                ReminderServer remindeServer = new ReminderServer();

                var tranMemoList = memoServer.GetAllEntity(filepath);
                var tranDataList = dataServer.GetAllDataList(filepath);
                var tranReminderList = remindeServer.GetAllReminder(filepath);

                // Current records are looked up only by IDs found in the file: memos by memo ID,
                // notes by those same memo IDs with true passed for the lock flag, reminders by
                // the file's note IDs.
                var oriMemoList = memoServer.GetEntity(tranMemoList.Select(p => p.ID).ToList());
                var oriDataList = dataServer.GMemoboardModelNotes(tranMemoList.Select(p => p.ID).ToList(), true);
                var oriReminderList = remindeServer.GNoteModelsReminder(tranDataList.Select(p => p.ID).ToList());

                // A memo is updated only when the file's ModifyTime is strictly later; for example
                // file 10:05 against current 10:00 updates it, while equal times leave the current
                // row as it is.
                var updateMemoList = (from tran in tranMemoList
                                      join ori in oriMemoList on tran.ID equals ori.ID
                                      select new
                                      {
                                          tran = tran,
                                          IsLock = ori.IsLock,
                                          ModifyTime = ori.ModifyTime
                                      } into A
                                      where A.tran.ModifyTime > A.ModifyTime
                                      select A.tran).ToList();
                // A file memo whose ID has no match on the current side is inserted; the check
                // rescans the current IDs for each file memo.
                var insertMemoList = tranMemoList.Where(p => !oriMemoList.Select(a => a.ID).Contains(p.ID)).ToList();
                // Unlike memos, the whole projection is kept so the write loop can read the
                // current record's IsLock next to the incoming note.
                var updateDataList = (from tran in tranDataList
                                      join ori in oriDataList on tran.ID equals ori.ID
                                      select new
                                      {
                                          tran = tran,
                                          IsLock = ori.IsLock,
                                          ModifyTime = ori.ModifyTime
                                      } into A
                                      where A.tran.ModifyTime > A.ModifyTime
                                      select A).ToList();
                var insertDataList = tranDataList.Where(p => !oriDataList.Select(a => a.ID).Contains(p.ID)).ToList();
                var updateReminderList = (from tran in tranReminderList
                                          join ori in oriReminderList on tran.ID equals ori.ID
                                          select new
                                          {
                                              tran = tran,
                                              ModifyTime = ori.ModifyTime
                                          } into A
                                          where A.tran.ModifyTime > A.ModifyTime
                                          select A.tran).ToList();
                // Reminders follow the same later-wins and insert-if-missing rules, with no lock
                // flag involved.
                var insertReminderList = tranReminderList.Where(p => !oriReminderList.Select(a => a.ID).Contains(p.ID)).ToList();

                // Writes go through the parameterless connection string rather than filepath, so
                // in this method the file is only read.
                SQLiteConnection conn = new SQLiteConnection(SQLiteHelper.GetConnectionStr());
                conn.Open();
                SQLiteTransaction sqlTran = conn.BeginTransaction();
                try
                {
                    // Memos, then notes, then reminders are written in one transaction that is
                    // committed only after all six lists are done.
                    foreach (var memo in updateMemoList) memoServer.Update(sqlTran, memo);
                    foreach (var memo in insertMemoList) memoServer.Insert(sqlTran, string.Empty, memo);
                    foreach (var data in updateDataList)
                    {
                        // For updates the lock flag comes from the current record, so a note
                        // locked in the current database is encrypted even when the file's copy is
                        // not flagged.
                        if (data.IsLock && new UserServer().HasPassword())
                        {
                            // Content and Rtf are each encrypted only when non-empty, and the
                            // incoming object is changed in place before Update writes it.
                            if (!string.IsNullOrEmpty(data.tran.Content))
                                data.tran.Content = DES.EncryptDES(data.tran.Content, new UserServer().GetDESPassword());
                            if (!string.IsNullOrEmpty(data.tran.Rtf))
                                data.tran.Rtf = DES.EncryptDES(data.tran.Rtf, new UserServer().GetDESPassword());
                        }
                        dataServer.Update(sqlTran, data.tran);
                    }
                    foreach (var data in insertDataList)
                    {
                        // An inserted note has no current record, so its own IsLock from the file
                        // decides whether it is encrypted.
                        if (data.IsLock && new UserServer().HasPassword())
                        {
                            if (!string.IsNullOrEmpty(data.Content))
                                data.Content = DES.EncryptDES(data.Content, new UserServer().GetDESPassword());
                            if (!string.IsNullOrEmpty(data.Rtf))
                                data.Rtf = DES.EncryptDES(data.Rtf, new UserServer().GetDESPassword());
                        }
                        dataServer.Insert(sqlTran, data);
                    }
                    foreach (var reminder in updateReminderList) remindeServer.Update(sqlTran, reminder);
                    foreach (var reminder in insertReminderList) remindeServer.Insert(sqlTran, reminder);

                    sqlTran.Commit();
                    conn.Close();
                }
                catch (Exception ex)
                {
                    // Rollback drops every update and insert made so far, leaving the current
                    // database as it was before the import.
                    sqlTran.Rollback();
                    conn.Close();
                    //记录到日志当中去
                    TxtLog.AsynLog(LogSeverity.Error, "BackupControler.Import2DB" + ex.Message);
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                //记录到日志当中去
                TxtLog.AsynLog(LogSeverity.Error, "BackupControler.Import2DB" + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// 同步
        /// </summary>
        public static void Sync(string filepath)
        {
            try
            {
                //记录要删除的数据
                LogServer logServer = new LogServer();
                // Each delete log holds a comma-separated list of GUID strings; RemoveEmptyEntries
                // drops blanks, so "x,,y" gives two entries, and an entry that is not a GUID makes
                // new Guid throw, which the outer catch logs and rethrows.
                LogModel memoLog = logServer.GetEntity(LogType.MemoboardDelete);
                LogModel dataLog = logServer.GetEntity(LogType.NoteDelete);
                LogModel reminderLog = logServer.GetEntity(LogType.ReminderDelete);
                List<Guid> memoIDList = new List<Guid>();
                // A missing log or an empty Value leaves the list empty, so nothing of that type
                // is deleted from the file.
                if (memoLog != null && !string.IsNullOrEmpty(memoLog.Value))
                    memoIDList.AddRange(memoLog.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList().ConvertAll<Guid>(p => new Guid(p)));
                List<Guid> dataIDList = new List<Guid>();
                if (dataLog != null && !string.IsNullOrEmpty(dataLog.Value))
                    dataIDList.AddRange(dataLog.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList().ConvertAll<Guid>(p => new Guid(p)));
                List<Guid> reminderIDList = new List<Guid>();
                if (reminderLog != null && !string.IsNullOrEmpty(reminderLog.Value))
                    reminderIDList.AddRange(reminderLog.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList().ConvertAll<Guid>(p => new Guid(p)));

                //从临时文件中删除对应的数据
                MemoboardServer memoServer = new MemoboardServer();
                NoteServer dataServer = new NoteServer();
                ReminderServer remindeServer = new ReminderServer();
                // Deletes run reminders, then notes, then memos, and happen before the file is
                // read below, so deleted records are not picked up as file-only rows and inserted
                // back into the current database.
                remindeServer.Delete(reminderIDList, filepath);
                dataServer.Delete(dataIDList, filepath);
                memoServer.Delete(memoIDList, filepath);

                // Both sides are read in full here, unlike Import2DB, which looks up only the IDs
                // found in the file.
                var tranMemoList = memoServer.GetAllEntity(filepath);
                var tranDataList = dataServer.GetAllDataList(filepath);
                var tranReminderList = remindeServer.GetAllReminder(filepath);

                var oriMemoList = memoServer.GetAllEntity(string.Empty);
                var oriDataList = dataServer.GetAllDataList(string.Empty);
                var oriReminderList = remindeServer.GetAllReminder(string.Empty);
                #region 数据同步
                // This region matches Import2DB: the file record wins when its ModifyTime is
                // later, and file-only records are inserted into the current database.
                var updateMemoList = (from tran in tranMemoList
                                      join ori in oriMemoList on tran.ID equals ori.ID
                                      select new
                                      {
                                          tran = tran,
                                          IsLock = ori.IsLock,
                                          ModifyTime = ori.ModifyTime
                                      } into A
                                      where A.tran.ModifyTime > A.ModifyTime
                                      select A.tran).ToList();
                var insertMemoList = tranMemoList.Where(p => !oriMemoList.Select(a => a.ID).Contains(p.ID)).ToList();
                var updateDataList = (from tran in tranDataList
                                      join ori in oriDataList on tran.ID equals ori.ID
                                      select new
                                      {
                                          tran = tran,
                                          IsLock = ori.IsLock,
                                          ModifyTime = ori.ModifyTime
                                      } into A
                                      where A.tran.ModifyTime > A.ModifyTime
                                      select A).ToList();
                var insertDataList = tranDataList.Where(p => !oriDataList.Select(a => a.ID).Contains(p.ID)).ToList();
                var updateReminderList = (from tran in tranReminderList
                                          join ori in oriReminderList on tran.ID equals ori.ID
                                          select new
                                          {
                                              tran = tran,
                                              ModifyTime = ori.ModifyTime
                                          } into A
                                          where A.tran.ModifyTime > A.ModifyTime
                                          select A.tran).ToList();
                var insertReminderList = tranReminderList.Where(p => !oriReminderList.Select(a => a.ID).Contains(p.ID)).ToList();
                #endregion



                #region 临时文件与当前文件的数据同步
                // This region is the reverse: when the current record is later, the current
                // record, found again with First, is written to the file, and current-only records
                // are inserted there; First always finds a match because the join already paired
                // the IDs.
                var updateTranMemoList = (from tran in tranMemoList
                                       join ori in oriMemoList on tran.ID equals ori.ID
                                       select new
                                       {
                                           tran = tran,
                                           IsLock = ori.IsLock,
                                           ModifyTime = ori.ModifyTime
                                       } into B
                                       where B.tran.ModifyTime < B.ModifyTime
                                       select oriMemoList.First(o => o.ID == B.tran.ID)).ToList();
                var insertTranMemoList = oriMemoList.Where(p => !tranMemoList.Select(a => a.ID).Contains(p.ID)).ToList();
                // The current note is kept with its own IsLock, so encryption before writing to
                // the file uses the current side's flag.
                var updateTranDataList = (from tran in tranDataList
                                       join ori in oriDataList on tran.ID equals ori.ID
                                       select new
                                       {
                                           tran = tran,
                                           IsLock = ori.IsLock,
                                           ModifyTime = ori.ModifyTime
                                       } into B
                                       where B.tran.ModifyTime < B.ModifyTime
                                       select new { tran = oriDataList.First(o => o.ID == B.tran.ID), B.IsLock }).ToList();
                // Objects headed for the file all come from the ori lists and objects headed for
                // the current database from the tran lists, so in-place encryption never touches
                // one object twice; records with equal ModifyTime fall into neither region and are
                // not written.
                var insertTranDataList = oriDataList.Where(p => !tranDataList.Select(a => a.ID).Contains(p.ID)).ToList();
                var updateTranReminderList = (from tran in tranReminderList
                                           join ori in oriReminderList on tran.ID equals ori.ID
                                           select new
                                           {
                                               tran = tran,
                                               ModifyTime = ori.ModifyTime
                                           } into B
                                           where B.tran.ModifyTime < B.ModifyTime
                                           select oriReminderList.First(o => o.ID == B.tran.ID)).ToList();
                var insertTranReminderList = oriReminderList.Where(p => !tranReminderList.Select(a => a.ID).Contains(p.ID)).ToList();
                #endregion
                //将数据同步到当前的数据库中
                SQLiteConnection conn = new SQLiteConnection(SQLiteHelper.GetConnectionStr());
                conn.Open();
                // This transaction stays open and uncommitted while the file is written; its
                // Commit comes only after the file's transaction has committed.
                SQLiteTransaction sqlTran = conn.BeginTransaction();
                try
                {
                    #region 同步到最新数据库中
                    // Same order as in Import2DB: memos, then notes, then reminders, each update
                    // list ahead of its insert list.
                    foreach (var memo in updateMemoList) memoServer.Update(sqlTran, memo);
                    foreach (var memo in insertMemoList) memoServer.Insert(sqlTran, string.Empty, memo);
                    foreach (var data in updateDataList)
                    {
                        // As in Import2DB, updated notes use the current record's lock flag and
                        // inserted notes use their own.
                        if (data.IsLock && new UserServer().HasPassword())
                        {
                            if (!string.IsNullOrEmpty(data.tran.Content))
                                data.tran.Content = DES.EncryptDES(data.tran.Content, new UserServer().GetDESPassword());
                            if (!string.IsNullOrEmpty(data.tran.Rtf))
                                data.tran.Rtf = DES.EncryptDES(data.tran.Rtf, new UserServer().GetDESPassword());
                        }
                        dataServer.Update(sqlTran, data.tran);
                    }
                    foreach (var data in insertDataList)
                    {
                        if (data.IsLock && new UserServer().HasPassword())
                        {
                            if (!string.IsNullOrEmpty(data.Content))
                                data.Content = DES.EncryptDES(data.Content, new UserServer().GetDESPassword());
                            if (!string.IsNullOrEmpty(data.Rtf))
                                data.Rtf = DES.EncryptDES(data.Rtf, new UserServer().GetDESPassword());
                        }
                        dataServer.Insert(sqlTran, data);
                    }
                    foreach (var reminder in updateReminderList) remindeServer.Update(sqlTran, reminder);
                    foreach (var reminder in insertReminderList) remindeServer.Insert(sqlTran, reminder);
                    #endregion
                }
                catch (Exception ex)
                {
                    // A failure here means the file transaction has not begun, so the file keeps
                    // its state as left after the deletions above.
                    sqlTran.Rollback();
                    conn.Close();
                    //记录到日志当中去
                    TxtLog.AsynLog(LogSeverity.Error, ex.Message);
                    throw ex;
                }

                #region
                // A second connection, to filepath, carries the reverse writes while the
                // current-database transaction is still open on conn.
                SQLiteConnection tranconn = new SQLiteConnection(SQLiteHelper.GetConnectionStr(filepath));
                tranconn.Open();
                SQLiteTransaction tranSqlTran = tranconn.BeginTransaction();
                try
                {
                    #region 同步到临时文件中
                    // Memos, then notes, then reminders go into the file under their own
                    // transaction.
                    foreach (var memo in updateTranMemoList) memoServer.Update(tranSqlTran, memo);
                    foreach (var memo in insertTranMemoList) memoServer.Insert(tranSqlTran, string.Empty, memo);
                    foreach (var data in updateTranDataList)
                    {
                        // The lock flag and the object encrypted both come from the current side,
                        // so the file receives the encrypted form of a locked current note.
                        if (data.IsLock && new UserServer().HasPassword())
                        {
                            if (!string.IsNullOrEmpty(data.tran.Content))
                                data.tran.Content = DES.EncryptDES(data.tran.Content, new UserServer().GetDESPassword());
                            if (!string.IsNullOrEmpty(data.tran.Rtf))
                                data.tran.Rtf = DES.EncryptDES(data.tran.Rtf, new UserServer().GetDESPassword());
                        }
                        dataServer.Update(tranSqlTran, data.tran);
                    }
                    foreach (var data in insertTranDataList)
                    {
                        // Notes present only in the current database are encrypted by their own
                        // IsLock before insertion into the file.
                        if (data.IsLock && new UserServer().HasPassword())
                        {
                            if (!string.IsNullOrEmpty(data.Content))
                                data.Content = DES.EncryptDES(data.Content, new UserServer().GetDESPassword());
                            if (!string.IsNullOrEmpty(data.Rtf))
                                data.Rtf = DES.EncryptDES(data.Rtf, new UserServer().GetDESPassword());
                        }
                        dataServer.Insert(tranSqlTran, data);
                    }
                    foreach (var reminder in updateTranReminderList) remindeServer.Update(tranSqlTran, reminder);
                    foreach (var reminder in insertTranReminderList) remindeServer.Insert(tranSqlTran, reminder);
                    #endregion
                    // The file is committed before the current database, and Vacuum runs on the
                    // file only after both connections are closed.
                    tranSqlTran.Commit();
                    tranconn.Close();
                    sqlTran.Commit();
                    conn.Close();

                    //压缩临时文件
                    NoteTable.Vacuum(filepath);
                }
                catch (Exception ex)
                {
                    // Rollback runs only while the transaction still reports a connection.
                    if (tranSqlTran.Connection != null) tranSqlTran.Rollback();
                    tranconn.Close();
                    if (sqlTran.Connection != null) sqlTran.Commit();
                    conn.Close();
                    //记录到日志当中去
                    TxtLog.AsynLog(LogSeverity.Error, "BackupControler.Sync" + ex.Message);
                    throw ex;
                }
                #endregion
            }
            catch (Exception ex)
            {
                //记录到日志当中去
                TxtLog.AsynLog(LogSeverity.Error, "BackupControler.Sync" + ex.Message);
                throw ex;
            }
        }
    }
}
