/*
 * Reads and writes memo board rows in the SQLite table sys_Memoboard, where each row points to its
 * parent through PID. Timestamps are written as GMT through DateTimeConverter, and every read
 * method turns them back into local time. Several methods accept an optional transaction or
 * database file path; without one they fall back to SQLiteHelper's default connection string.
 * Deletion is soft: it loads the whole table once, walks the PID tree in memory inside one
 * transaction, marks each row IsDelete=1 and moves its notes through NoteServer, then writes a
 * LogServer entry. Failures are written to TxtLog and come back as 0 or null instead of being
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using com.Drareno.Model;
using System.Data.SQLite;
using com.Drareno.Utility;
using com.Drareno.Logging;

namespace com.Drareno.SqliteServer
{
    /// <summary>
    /// 备忘录Sqlite操作类
    /// </summary>
    public class MemoboardServer
    {
        /// <summary>
        /// The class has no fields, so an instance carries no state from one call to the next and
        /// can be reused freely.
        /// </summary>
        public MemoboardServer()
        {

        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataTable GetAllData()
        {
            // Passes an empty path, which the one-argument overload hands to
            // SQLiteHelper.GetConnectionStr unchanged.
            return this.GetAllData(string.Empty);
        }

        public DataTable GetAllData(string filePath)
        {
            try
            {
                // Selects every row with no IsDelete filter, so soft-deleted rows are returned
                // too; Delete uses this full table to find children.
                string strSql = "select * from sys_Memoboard ";
                DataTable ds = SQLiteHelper.ExecuteDataset(SQLiteHelper.GetConnectionStr(filePath),
                                                            CommandType.Text,
                                                            strSql).Tables[0];
                if (ds != null && ds.Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Rows)
                    {
                        // Rows are rewritten in place, so the returned table holds local times
                        // while the database keeps GMT. A value that Convert.ToDateTime cannot
                        // parse throws, and the whole call then returns null.
                        dr["Createtime"] = DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dr["Createtime"].ToString()));
                        dr["Updatetime"] = DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dr["Updatetime"].ToString()));
                    }
                }
                return ds;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "MemoboardServer_GetAllData:" + ex.Message);
                // Callers get null on failure rather than an empty table; Delete passes this value
                // straight on to doDelete.
                return null;
            }
        }

        public int Insert(MemoboardModel info)
        {
            return this.Insert(string.Empty, info);
        }

        public int Insert(SQLiteTransaction tran,MemoboardModel info)
        {
            return this.Insert(tran, string.Empty, info);
        }

        /// <summary>
        /// All Insert overloads end in the four-argument version: a null tran means no transaction,
        /// and an empty constr means the default connection string.
        /// </summary>
        public int Insert(string constr, MemoboardModel info)
        {
            return this.Insert(null, constr, info);
        }
        /// <summary>
        /// 新建记录
        /// </summary>
        public int Insert(SQLiteTransaction tran,string constr, MemoboardModel info)
        {
            try
            {
                string strSql = "insert into sys_Memoboard (ID,PID,Caption,MemoPostion,IsLock,Createtime,Updatetime) "
                              + "values(@ID, @PID, @Caption, @MemoPostion, @IsLock, @Createtime, @Updatetime) ";
                // ID, PID and MemoPostion are stored as text. Each timestamp comes from its own
                // DateTime.Now call converted to GMT, so the two values can differ by a few ticks.
                SQLiteParameter[] sqlParams = new SQLiteParameter[]{
                            new SQLiteParameter("@ID", info.ID.ToString()),
                            new SQLiteParameter("@PID", info.PID.ToString()),
                            new SQLiteParameter("@Caption", info.Caption),
                            new SQLiteParameter("@MemoPostion", info.MemoPostion.ToString()),
                            new SQLiteParameter("@IsLock", info.IsLock),
                            new SQLiteParameter("@Createtime", DateTimeConverter.LocalTime2GreenwishTime(System.DateTime.Now)),
                            new SQLiteParameter("@Updatetime", DateTimeConverter.LocalTime2GreenwishTime(System.DateTime.Now))
                            };
                // A transaction takes precedence over constr: when tran is given, constr is
                // ignored, the statement runs on the transaction's connection, and the caller must
                // commit.
                if (tran==null) 
                {
                    if (string.IsNullOrEmpty(constr))
                    {
                        return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(),
                                                                CommandType.Text,
                                                                strSql,
                                                                sqlParams);
                    }
                    else
                    {
                        return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(constr),
                                                                CommandType.Text,
                                                                strSql,
                                                                sqlParams);
                    }

                }
                else
                {
                    return SQLiteHelper.ExecuteNonQuery(tran,
                                                            CommandType.Text,
                                                            strSql,
                                                            sqlParams);
                }
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "MemoboardServer_Insert:" + ex.Message);
                // The result is the affected row count, which is 1 for a successful insert. A 0
                // means nothing was inserted, and the reason is only in the text log.
                return 0;
            }
        }



        /// <summary>
        /// 更新记录
        /// </summary>
        public int Update(MemoboardModel info)
        {
            // With a null transaction the update runs on the default connection; unlike Insert, no
            // Update overload accepts another database file.
            return Update(null,info);
        }

        public int Update(SQLiteTransaction tran, MemoboardModel info)
        {
            try
            {
                // Createtime is left as it was and only Updatetime is refreshed. ID is the match
                // key and cannot be changed through this method.
                string strSql = "update sys_Memoboard set PID=@PID, Caption=@Caption, MemoPostion=@MemoPostion, IsLock=@IsLock,Updatetime=@Updatetime where ID= @ID";
                SQLiteParameter[] sqlParams = new SQLiteParameter[]{
                            new SQLiteParameter("@PID", info.PID.ToString()),
                            new SQLiteParameter("@Caption", info.Caption),
                            new SQLiteParameter("@MemoPostion", info.MemoPostion.ToString()),
                            new SQLiteParameter("@IsLock", info.IsLock),
                            new SQLiteParameter("@Updatetime", DateTimeConverter.LocalTime2GreenwishTime(System.DateTime.Now)),
                            new SQLiteParameter("@ID", info.ID.ToString())
                            };
                if (tran==null)
                {
                    return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(),
                                                            CommandType.Text,
                                                            strSql,
                                                            sqlParams);
                }
                else
                {
                    return SQLiteHelper.ExecuteNonQuery(tran,
                                                            CommandType.Text,
                                                            strSql,
                                                            sqlParams);
                }
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "MemoboardServer_Update:" + ex.Message);
                // Returns 0 both when no row has the ID and when an exception occurred, so callers
                // cannot tell the two cases apart from the result.
                return 0;
            }
        }

        /// <summary>
        /// 备忘录位置改变
        /// </summary>
        public int UpdateMemoPosition(Guid Mid, string MemoPosition)
        {
            try
            {
                // Only the position and Updatetime change. The position string is stored as given,
                // without passing through the MemoPosition type, and it always uses the default
                // connection with no transaction.
                string strSql = "update sys_Memoboard set MemoPostion=@MemoPostion,Updatetime=@Updatetime where ID= @ID";
                SQLiteParameter[] sqlParams = new SQLiteParameter[]{
                            new SQLiteParameter("@MemoPostion",MemoPosition),
                            new SQLiteParameter("@Updatetime", DateTimeConverter.LocalTime2GreenwishTime(System.DateTime.Now)),
                            new SQLiteParameter("@ID", Mid.ToString())
                            };

                return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, strSql, sqlParams);
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "MemoboardServer_UpdateMemoPosition:" + ex.Message);
                return 0;
            }
        }




        /// <summary>
        /// 根据ID删除记录
        /// 删除备忘录，包含子备忘录
        /// </summary>
        public int Delete(MemoboardModel info)
        {
            // The snapshot is read before the transaction starts, and children are looked up in
            // it, so rows added after this read are not visited. If the read fails it returns
            // null, the first Select inside doDelete then throws within the try, and the
            // transaction is rolled back.
            DataTable dtMemoboard = this.GetAllData();

            // This method owns the connection: it opens it here and closes it on both the commit
            // path and the rollback path.
            SQLiteConnection conn = new SQLiteConnection(SQLiteHelper.GetConnectionStr());
            conn.Open();

            SQLiteTransaction tran = conn.BeginTransaction();
            try
            {
                int iResult = doDelete(info.ID, dtMemoboard, tran);
                tran.Commit();
                conn.Close();

                //插入日志
                try
                {
                    LogServer ls = new LogServer();
                    ls.Save(info.ID.ToString(), LogType.MemoboardDelete);
                }
                catch { }
                return iResult;
            }
            catch (Exception ex)
            {
                // A failed statement in doDelete, the commit itself or code outside doDelete lands
                // here, so nothing of the tree is deleted.
                tran.Rollback();
                conn.Close();

                TxtLog.AsynLog(LogSeverity.ERROR, "MemoboardServer_Delete:" + ex.Message);
                return 0;
            }

        }

        /// <summary>
        /// Every ID shares one transaction. A failure on any ID rolls back all of them, and the
        /// method returns 0.
        /// </summary>
        public int Delete(List<Guid> IDs, string filePath)
        {
            // The tree used to find children is read from the same file the transaction opens on.
            DataTable dtMemoboard = this.GetAllData(filePath);

            SQLiteConnection conn = new SQLiteConnection(SQLiteHelper.GetConnectionStr(filePath));
            conn.Open();

            SQLiteTransaction tran = conn.BeginTransaction();
            try
            {
                int iResult = 0;
                foreach (Guid id in IDs)
                {
                    // Each processed ID adds 1, so three IDs give 3 and a repeated ID counts
                    // twice. An empty list commits nothing and returns 0.
                    iResult += doDelete(id, dtMemoboard, tran);
                }

                tran.Commit();
                conn.Close();

                //插入日志
                if (string.IsNullOrEmpty(filePath))
                {
                    try
                    {
                        LogServer ls = new LogServer();
                        ls.Save(string.Join(",", IDs), LogType.MemoboardDelete);
                    }
                    catch { }
                }
                return iResult;
            }
            catch (Exception ex)
            {
                tran.Rollback();
                conn.Close();

                TxtLog.AsynLog(LogSeverity.ERROR, "MemoboardServer_Delete:" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Works depth-first through the in-memory tree. For A with child B and grandchild C,
        /// doDelete(A) recurses into B, which recurses into C. C's notes and row are updated first,
        /// then B's, and A's row is updated last. Every statement runs on tran.
        /// </summary>
        private int doDelete(Guid id, DataTable dtMemoboard, SQLiteTransaction tran)
        {
            string strSql = "Update sys_Memoboard set IsDelete=1 where ID=@ID ";
            // The text form of a Guid holds only hex digits and hyphens, so wrapping it in single
            // quotes is enough for the DataTable filter expression.
            DataRow[] drChildren = dtMemoboard.Select("PID='" + id.ToString() + "'");
            try
            {
                foreach (DataRow drChild in drChildren)
                {
                    //递归删除子项
                    doDelete(new Guid(drChild["ID"].ToString()), dtMemoboard, tran);

                    // NoteServer receives the same transaction, so the note changes commit or roll
                    // back together with the memo rows.
                    new NoteServer().UpdateMemoboardToTrash(tran, new Guid(drChild["ID"].ToString()));

                    SQLiteParameter[] sqlParamsChild = new SQLiteParameter[1];
                    sqlParamsChild[0] = new SQLiteParameter("@ID", drChild["ID"].ToString());
                    SQLiteHelper.ExecuteNonQuery(tran,
                                                    CommandType.Text,
                                                    strSql,
                                                    sqlParamsChild);
                }

                new NoteServer().UpdateMemoboardToTrash(tran, id);

                SQLiteParameter[] sqlParams = new SQLiteParameter[]{
                                new SQLiteParameter("@ID", id.ToString()),
                                };

                SQLiteHelper.ExecuteNonQuery(tran,
                                                CommandType.Text,
                                                strSql,
                                                sqlParams);
                // Returns 1 once every statement has run, whatever their row counts were. On an
                // exception it logs and rethrows, so the caller rolls the whole tree back.
                return 1;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "MemoboardServer_DoDelete:" + ex.Message);
                // Rethrowing keeps the original exception for the caller's rollback. Each
                // recursion level that is unwinding logs it once more, so a failure three levels
                // deep produces three DoDelete log lines.
                throw;
            }
        }

        /// <summary>
        /// 根据父ID得到数据列表
        /// </summary>
        public List<MemoboardModel> GetEntityList(Guid PId)
        {
            try
            {
                // The ID!=PID condition keeps a self-parented row from being listed as its own
                // child. The returned models take their PID from the argument, not from the row.
                string strSql = "select ID,PID,Caption,MemoPostion,IsLock,Createtime,Updatetime from Sys_Memoboard where PID='" + PId.ToString() + "' and ID!=PID";
                DataTable ds = SQLiteHelper.ExecuteDataset(strSql).Tables[0];
                List<MemoboardModel> lst = new List<MemoboardModel>();
                if (ds != null && ds.Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Rows)
                    {
                        lst.Add(new MemoboardModel
                            (
                                new Guid(dr["ID"].ToString()),
                                PId,
                                dr["Caption"].ToString(),
                                new MemoPosition(dr["MemoPostion"].ToString()),
                                Convert.ToBoolean(dr["IsLock"]),
                                DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dr["Createtime"].ToString())),
                                DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dr["Updatetime"].ToString()))
                            )
                        );
                    }
                }
                // Returns an empty list when there are no children and null only on error, so
                // callers can tell the two apart.
                return lst;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "MemoboardServer_GetEntityList:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 据备忘录标签查找备忘录
        /// </summary>
        public MemoboardModel GetEntity(string caption)
        {
            try
            {
                // The caption is bound as a parameter, so quotes in it are passed through as data.
                string strSql = "select ID,PID,Caption,MemoPostion,IsLock,Createtime,Updatetime from Sys_Memoboard where Caption=@Caption and ID!=PID";
                SQLiteParameter[] sqlParams = new SQLiteParameter[]{
                            new SQLiteParameter("@Caption", caption)
                            };
                DataTable ds = SQLiteHelper.ExecuteDataset(SQLiteHelper.GetConnectionStr(),
                                                            CommandType.Text,
                                                            strSql,
                                                            sqlParams).Tables[0];
                MemoboardModel entity = null;
                if (ds != null && ds.Rows.Count > 0)
                {
                    // Each matching row overwrites entity, so when captions repeat, the last row
                    // the query returns wins.
                    foreach (DataRow dr in ds.Rows)
                    {
                        entity = new MemoboardModel
                            (
                                new Guid(dr["ID"].ToString()),
                                new Guid(dr["PID"].ToString()),
                                dr["Caption"].ToString(),
                                new MemoPosition(dr["MemoPostion"].ToString()),
                                Convert.ToBoolean(dr["IsLock"]),
                                DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dr["Createtime"].ToString())),
                                DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dr["Updatetime"].ToString()))
                            );
                    }
                }
                // Returns null both when no caption matches and on error.
                return entity;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "MemoboardServer_GetEntity2:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 根据ID得到一个对象实体
        /// </summary>
        public MemoboardModel GetEntity(Guid id)
        {
            try
            {
                // Unlike the caption lookup, this has no ID!=PID condition, so it can return a
                // self-parented row.
                string strSql = "select ID,PID,Caption,MemoPostion,IsLock,Createtime,Updatetime from Sys_Memoboard where ID='" + id.ToString() + "'";
                DataTable ds = SQLiteHelper.ExecuteDataset(strSql).Tables[0];
                MemoboardModel entity = null;
                if (ds != null && ds.Rows.Count > 0)
                {
                    // Only the first row is used; the ID is expected to match at most one row.
                    DataRow dr = ds.Rows[0];
                    entity = new MemoboardModel
                        (
                            new Guid(dr["ID"].ToString()),
                            new Guid(dr["PID"].ToString()),
                            dr["Caption"].ToString(),
                            new MemoPosition(dr["MemoPostion"].ToString()),
                            Convert.ToBoolean(dr["IsLock"]),
                            DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dr["Createtime"].ToString())),
                            DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dr["Updatetime"].ToString()))
                        );
                }
                return entity;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "MemoboardServer_GetEntity2:" + ex.Message);
                return null;
            }
        }


        /// <summary>
        /// 根据ID列表得到对象实体列表
        /// </summary>
        public List<MemoboardModel> GetEntity(List<Guid> Id)
        {
            try
            {
                // Two IDs give where ID in ('id1','id2'). An empty list gives in (''), which
                // matches no row, so the method returns an empty list. Results come back in
                // database order rather than input order, and a repeated ID does not repeat rows.
                string strSql = "select ID,PID,Caption,MemoPostion,IsLock,Createtime,Updatetime from Sys_Memoboard where ID in ('" + string.Join("','", Id) + "')";
                DataTable ds = SQLiteHelper.ExecuteDataset(strSql).Tables[0];
                List<MemoboardModel> lst = new List<MemoboardModel>();
                if (ds != null && ds.Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Rows)
                    {
                        lst.Add(new MemoboardModel
                            (
                                new Guid(dr["ID"].ToString()),
                                new Guid(dr["PID"].ToString()),
                                dr["Caption"].ToString(),
                                new MemoPosition(dr["MemoPostion"].ToString()),
                                Convert.ToBoolean(dr["IsLock"]),
                                DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dr["Createtime"].ToString())),
                                DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dr["Updatetime"].ToString()))
                            )
                        );
                    }
                }

                // The result is empty when nothing matches and null only when an exception was
                // logged.
                return lst;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "MemoboardServer_GetEntity2:" + ex.Message);
                return null;
            }
        }

        public List<MemoboardModel> GetAllEntity(string dbfile)
        {
            try
            {
                // Same full read as GetAllData, including soft-deleted rows, but mapped to models.
                // An ID or PID that is not valid Guid text makes new Guid throw, and the whole
                // call returns null.
                string strSql = "select * from sys_Memoboard ";
                DataTable ds = SQLiteHelper.ExecuteDataset(SQLiteHelper.GetConnectionStr(dbfile),
                                                            CommandType.Text,
                                                            strSql).Tables[0];
                List<MemoboardModel> lst = new List<MemoboardModel>();
                if (ds != null && ds.Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Rows)
                    {
                        lst.Add(new MemoboardModel
                            (
                                new Guid(dr["ID"].ToString()),
                                new Guid(dr["PID"].ToString()),
                                dr["Caption"].ToString(),
                                new MemoPosition(dr["MemoPostion"].ToString()),
                                Convert.ToBoolean(dr["IsLock"]),
                                DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dr["Createtime"].ToString())),
                                DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dr["Updatetime"].ToString()))
                            )
                         );
                    }
                }

                return lst;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "MemoboardServer_GetAllEntity:" + ex.Message);
                return null;
            }
        }
    }
}
