/*
 * Reads and writes rows of the Note table through the static SQLiteHelper, mapping each row to and
 * from a NoteModel. Every write stamps ModifyTime (and CreateTime on insert) with
 * DateTimeConverter.LocalTime2GreenwishTime(DateTime.Now), and every read runs the stored times
 * back through GreenwishTime2LocalTime. Reads that return NoteModel lists all build each entry
 * with InitModel, which also runs locked notes' Content and Rtf through DES.DecryptDES when
 * UserServer reports a password. Each public method catches any exception, logs it with
 * TxtLog.AsynLog and returns 0 (writes) or null (reads) instead of throwing. The two delete
 * methods also remove matching ReminderList entries and record the removed IDs through LogServer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using com.Drareno.Logging;
using com.Drareno.Model;
using com.Drareno.Utility;
using System.Data.SQLite;

namespace com.Drareno.SqliteServer
{
    /// <summary>
    /// Holds no fields, so any instance behaves the same and callers can create one per call; all
    /// state lives in the SQLite file reached through SQLiteHelper.
    /// </summary>
    public class NoteServer
    {
        /// <summary>
        /// Returns the raw Note table with every column, so callers index rows by column name
        /// rather than receiving NoteModel objects; the table is null after any failure.
        /// </summary>
        public DataTable GetAllData()
        {
            string sql = "SELECT * FROM Note ";
            DataTable dt;
            try
            {
                // Only the first table of the returned DataSet is used, since the query produces a
                // single result set.
                dt = SQLiteHelper.ExecuteDataset(sql).Tables[0];
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // The rows are edited in place, so the returned table carries converted
                        // times in CreateTime and ModifyTime instead of the stored values; both
                        // columns must parse through Convert.ToDateTime or the whole call fails
                        // and returns null.
                        dr["CreateTime"] = DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dr["CreateTime"].ToString()));
                        dr["ModifyTime"] = DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dr["ModifyTime"].ToString()));
                    }

                }
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "获取所有便签时数据库错误：" + ex.Message);
                // A failure anywhere, including one bad date in a single row, discards the whole
                // table and yields null.
                dt = null;
            }
            return dt;
        }

        #region 增
        /// <summary>
        /// 插入一条便签信息,返回受影响行数
        /// </summary>
        /// <param name="info">便签信息实体类</param>
        /// <returns>受影响行数</returns>
        public int Insert(string constr, NoteModel info)
        {
            // Passing a null transaction makes the full overload pick a connection from constr, so
            // this form never joins an open transaction.
            return Insert(null, constr, info);
        }
        /// <summary>
        /// 插入一条便签信息,返回受影响行数
        /// </summary>
        /// <param name="info">便签信息实体类</param>
        /// <returns>受影响行数</returns>
        public int Insert(NoteModel info)
        {
            // Chains through Insert(string, NoteModel) and then Insert(null, "", info); with no
            // transaction and an empty connection string the insert runs on
            // SQLiteHelper.GetConnectionStr() with no argument.
            return Insert(string.Empty, info);
        }

        /// <summary>
        /// 插入一条便签信息,返回受影响行数
        /// </summary>
        /// <param name="info">便签信息实体类</param>
        /// <returns>受影响行数</returns>
        public int Insert(SQLiteTransaction tran, NoteModel info)
        {
            // An empty constr here has no effect once tran is set, because the full overload only
            // looks at constr when tran is null.
            return Insert(tran, string.Empty, info);
        }

        /// <summary>
        /// 插入一条便签信息,返回受影响行数
        /// </summary>
        /// <param name="info">便签信息实体类</param>
        /// <returns>受影响行数</returns>
        public int Insert(SQLiteTransaction tran, string constr, NoteModel info)
        {
            // Writes all 23 columns in one statement; the column list, the VALUES list and the
            // parameter array below are matched by name, so a new column must be added to all
            // three or the insert fails and returns 0.
            string sql = "INSERT INTO Note (Id,PId,Position,Title,TitleFormat,Content,Rtf,Style,Color,Type,HasReminder,IsHidden,IsMini,IsTrash,IsTopmost,Size,Tag,CreateTime,ModifyTime,Tansparency,Tilt,PIndex,IsLock) "
                           + " VALUES(@Id,@PId,@Position,@Title,@TitleFormat,@Content,@Rtf,@Style,@Color,@Type,@HasReminder,@IsHidden,@IsMini,@IsTrash,@IsTopmost,@Size,@Tag,@CreateTime,@ModifyTime,@Tansparency,@Tilt,@PIndex,@IsLock)";
            try
            {
                // Guids, Position, TitleFormat, Size and Tag are stored as their ToString text and
                // rebuilt from that text by InitModel, so those formats must round-trip; Color
                // goes in as GetColor(), Type and Tansparency as the picklist Index. CreateTime
                // and ModifyTime both come from DateTime.Now, so whatever times the caller set on
                // info are ignored.
                SQLiteParameter[] para = { 
                                        new SQLiteParameter("@Id",info.ID.ToString()),
                                        new SQLiteParameter("@PId",info.PID.ToString()),
                                        new SQLiteParameter("@Position",info.Position.ToString()),
                                        new SQLiteParameter("@Title",info.Title),
                                        new SQLiteParameter("@TitleFormat",info.TitleFormat.ToString()),
                                        new SQLiteParameter("@Content",info.Content),
                                        new SQLiteParameter("@Rtf",info.Rtf),
                                        new SQLiteParameter("@Style",info.Style),
                                        new SQLiteParameter("@Color",info.Color.GetColor()),
                                        new SQLiteParameter("@Type",info.NoteType.Index),
                                        new SQLiteParameter("@HasReminder",info.HasReminder),
                                        new SQLiteParameter("@IsHidden",info.IsHidden),
                                        new SQLiteParameter("@IsMini",info.IsMini),
                                        new SQLiteParameter("@IsTrash",info.IsTrash),
                                        new SQLiteParameter("@IsTopmost",info.IsTopmost),
                                        new SQLiteParameter("@Size",info.Size.ToString()),
                                        new SQLiteParameter("@Tag",info.Tag.ToString()),
                                        new SQLiteParameter("@CreateTime",DateTimeConverter.LocalTime2GreenwishTime(DateTime.Now)),
                                        new SQLiteParameter("@ModifyTime",DateTimeConverter.LocalTime2GreenwishTime(DateTime.Now)),
                                        new SQLiteParameter("@Tansparency",info.Tansparency.Index),
                                        new SQLiteParameter("@Tilt",info.Tilt),
                                        new SQLiteParameter("@PIndex",info.PIndex),
                                        new SQLiteParameter("@IsLock",info.IsLock),
                                    };
                // Connection choice: a transaction wins over everything; without one, an empty or
                // null constr means the default database and any other value is handed to
                // GetConnectionStr(constr).
                if (tran == null)
                {
                    if (string.IsNullOrEmpty(constr))
                    {
                        return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, sql, para);
                    }
                    else
                    {
                        return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(constr), CommandType.Text, sql, para);
                    }
                }
                else
                {
                    return SQLiteHelper.ExecuteNonQuery(tran, CommandType.Text, sql, para);
                }
            }
            catch (Exception ex)
            {
                // Because the error path also returns 0, a caller cannot tell a failed insert from
                // one that affected no rows without reading the log.
                TxtLog.AsynLog(LogSeverity.ERROR, "插入便签数据时数据库错误：" + ex.Message);
                return 0;
            }

        }
        #endregion

        #region 改
        /// <summary>
        /// 更新一条便签
        /// </summary>
        /// <param name="info">便签信息实体类</param>
        /// <returns>受影响行数</returns>
        public int Update(NoteModel info)
        {
            // Rewrites every column except Id and CreateTime for the row whose Id matches info.ID;
            // an Id with no row updates nothing and returns 0, and no new row is inserted.
            string sql = "UPDATE Note SET PId = @PId,Position = @Position,Title = @Title,TitleFormat = @TitleFormat," +
                "Content = @Content, Rtf = @Rtf,Style = @Style,Color = @Color,Type = @Type,HasReminder = @HasReminder," +
                "IsHidden = @IsHidden,IsMini = @IsMini,IsTrash = @IsTrash,IsTopmost = @IsTopmost,Size = @Size,Tag = @Tag," +
                "ModifyTime = @ModifyTime,Tansparency = @Tansparency,Tilt = @Tilt,PIndex = @PIndex,IsLock = @IsLock WHERE Id = @Id";
            try
            {
                // For a locked note the Content is blanked on the caller's own NoteModel instance,
                // not a copy, so after this call info.Content is empty in memory as well; Title
                // and Rtf are written unchanged.
                if (info.IsLock)
                {
                    info.Content = string.Empty;
                }
                SQLiteParameter[] para = { new SQLiteParameter("@PId",info.PID.ToString()),
                                             new SQLiteParameter("@Position",info.Position.ToString()),
                                             new SQLiteParameter("@Title",info.Title),
                                             new SQLiteParameter("@TitleFormat",info.TitleFormat.ToString()),
                                             new SQLiteParameter("@Content",info.Content),
                                             new SQLiteParameter("@Rtf",info.Rtf),
                                             new SQLiteParameter("@Style",info.Style),
                                             new SQLiteParameter("@Color",info.Color.GetColor()),
                                             new SQLiteParameter("@Type",info.NoteType.Index),
                                             new SQLiteParameter("@HasReminder",info.HasReminder),
                                             new SQLiteParameter("@IsHidden",info.IsHidden),
                                             new SQLiteParameter("@IsMini",info.IsMini),
                                             new SQLiteParameter("@IsTrash",info.IsTrash),
                                             new SQLiteParameter("@IsTopmost",info.IsTopmost),
                                             new SQLiteParameter("@Size",info.Size.ToString()),
                                             new SQLiteParameter("@Tag",info.Tag.ToString()),
                                             new SQLiteParameter("@ModifyTime",DateTimeConverter.LocalTime2GreenwishTime(DateTime.Now)),
                                             new SQLiteParameter("@Tansparency",info.Tansparency.Index),
                                             new SQLiteParameter("@Tilt",info.Tilt),
                                             new SQLiteParameter("@PIndex",info.PIndex),
                                             new SQLiteParameter("@IsLock",info.IsLock),
                                             new SQLiteParameter("@Id",info.ID.ToString())};
                // This overload always uses the default connection and cannot take part in a
                // caller's transaction; use Update(SQLiteTransaction, NoteModel) for that.
                return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, sql, para);
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "更新便签数据时数据库错误：" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 更新一条便签(Pid，位置，标题，内容，样式，颜色，类型，是否已设置提醒，是否隐藏，是否隐藏，是否移入回收站，是否置顶，大小，Tag, 修改时间)
        /// </summary>
        /// <param name="info">便签信息实体类</param>
        /// <returns>受影响行数</returns>
        public int Update(SQLiteTransaction tran, NoteModel info)
        {
            // Same statement and parameters as Update(NoteModel); the two SQL strings and
            // parameter arrays are separate copies and need to be changed together.
            string sql = "UPDATE Note SET PId = @PId,Position = @Position,Title = @Title,TitleFormat = @TitleFormat," +
                "Content = @Content, Rtf = @Rtf,Style = @Style,Color = @Color,Type = @Type,HasReminder = @HasReminder," +
                "IsHidden = @IsHidden,IsMini = @IsMini,IsTrash = @IsTrash,IsTopmost = @IsTopmost,Size = @Size,Tag = @Tag," +
                "ModifyTime = @ModifyTime,Tansparency = @Tansparency,Tilt = @Tilt,PIndex = @PIndex,IsLock = @IsLock WHERE Id = @Id";
            try
            {
                // Same rule as the other update paths: locking clears Content on the passed model
                // before it is bound.
                if (info.IsLock)
                {
                    info.Content = string.Empty;
                }
                SQLiteParameter[] para = { new SQLiteParameter("@PId",info.PID.ToString()),
                                             new SQLiteParameter("@Position",info.Position.ToString()),
                                             new SQLiteParameter("@Title",info.Title),
                                             new SQLiteParameter("@TitleFormat",info.TitleFormat.ToString()),
                                             new SQLiteParameter("@Content",info.Content),
                                             new SQLiteParameter("@Rtf",info.Rtf),
                                             new SQLiteParameter("@Style",info.Style),
                                             new SQLiteParameter("@Color",info.Color.GetColor()),
                                             new SQLiteParameter("@Type",info.NoteType.Index),
                                             new SQLiteParameter("@HasReminder",info.HasReminder),
                                             new SQLiteParameter("@IsHidden",info.IsHidden),
                                             new SQLiteParameter("@IsMini",info.IsMini),
                                             new SQLiteParameter("@IsTrash",info.IsTrash),
                                             new SQLiteParameter("@IsTopmost",info.IsTopmost),
                                             new SQLiteParameter("@Size",info.Size.ToString()),
                                             new SQLiteParameter("@Tag",info.Tag.ToString()),
                                             new SQLiteParameter("@ModifyTime",DateTimeConverter.LocalTime2GreenwishTime(DateTime.Now)),
                                             new SQLiteParameter("@Tansparency",info.Tansparency.Index),
                                             new SQLiteParameter("@Tilt",info.Tilt),
                                             new SQLiteParameter("@PIndex",info.PIndex),
                                             new SQLiteParameter("@IsLock",info.IsLock),
                                             new SQLiteParameter("@Id",info.ID.ToString())};
                // A null transaction falls back to the default connection, so this overload also
                // serves callers without a transaction.
                if (tran == null)
                {
                    return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, sql, para);
                }
                else
                {
                    return SQLiteHelper.ExecuteNonQuery(tran, CommandType.Text, sql, para);
                }
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "更新便签数据时数据库错误：" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 自动保存便签位置信息
        /// </summary>
        /// <param name="pos">位置及尺寸信息</param>
        /// <returns>受影响行数</returns>
        public int UpdatePosition(Guid id, Position pos)
        {
            // Touches only Position and ModifyTime, so it can run often (for example on every move
            // of a note window) without overwriting other fields edited elsewhere.
            string sql = "UPDATE Note SET Position = @Position, ModifyTime = @ModifyTime WHERE Id = @Id";
            try
            {
                // The position is stored as pos.ToString(), the same text that InitModel later
                // parses with new Position(string).
                SQLiteParameter[] para = { new SQLiteParameter("@Position",pos.ToString()),
                                             new SQLiteParameter("@ModifyTime",DateTimeConverter.LocalTime2GreenwishTime(DateTime.Now)),
                                             new SQLiteParameter("@Id",id.ToString())};

                return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, sql, para);
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "自动保存便签位置数据时数据库错误：" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 更新一条便签，除了位置,返回受影响行数
        /// </summary>
        /// <param name="info">便签信息实体类</param>
        /// <returns>受影响行数</returns>
        public int UpdateNoPosition(NoteModel info)
        {
            // Same as Update(NoteModel) minus the Position column, so a stored position saved
            // separately by UpdatePosition is not overwritten; Size is still written from
            // info.Size.
            string sql = "UPDATE Note SET PId = @PId, Title = @Title,TitleFormat = @TitleFormat, Content = @Content, Rtf = @Rtf," +
                "Style = @Style,Color = @Color,Type = @Type,HasReminder = @HasReminder,IsHidden = @IsHidden,IsMini = @IsMini," +
                "IsTrash = @IsTrash,IsTopmost = @IsTopmost,Size = @Size,Tag = @Tag,ModifyTime = @ModifyTime,Tansparency = @Tansparency,Tilt = @Tilt,PIndex = @PIndex,IsLock = @IsLock " +
                "WHERE Id = @Id";
            try
            {
                // Locking blanks info.Content on the caller's object here too, before the
                // parameter is built.
                if (info.IsLock)
                {
                    info.Content = string.Empty;
                }
                SQLiteParameter[] para = { new SQLiteParameter("@PId",info.PID.ToString()),
                                             new SQLiteParameter("@Title",info.Title),
                                             new SQLiteParameter("@TitleFormat",info.TitleFormat.ToString()),
                                             new SQLiteParameter("@Content",info.Content),
                                             new SQLiteParameter("@Rtf",info.Rtf),
                                             new SQLiteParameter("@Style",info.Style),
                                             new SQLiteParameter("@Color",info.Color.GetColor()),
                                             new SQLiteParameter("@Type",info.NoteType.Index),
                                             new SQLiteParameter("@HasReminder",info.HasReminder),
                                             new SQLiteParameter("@IsHidden",info.IsHidden),
                                             new SQLiteParameter("@IsMini",info.IsMini),
                                             new SQLiteParameter("@IsTrash",info.IsTrash),
                                             new SQLiteParameter("@IsTopmost",info.IsTopmost),
                                             new SQLiteParameter("@Size",info.Size.ToString()),
                                             new SQLiteParameter("@Tag",info.Tag.ToString()),
                                             new SQLiteParameter("@ModifyTime",DateTimeConverter.LocalTime2GreenwishTime(DateTime.Now)),
                                             new SQLiteParameter("@Tansparency",info.Tansparency.Index),
                                             new SQLiteParameter("@Tilt",info.Tilt),
                                             new SQLiteParameter("@PIndex",info.PIndex),
                                             new SQLiteParameter("@IsLock",info.IsLock),
                                             new SQLiteParameter("@Id",info.ID.ToString())};
                return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, sql, para);
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "更新便签数据时数据库错误：" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 更新便签是否设有提醒状态
        /// </summary>
        /// <param name="HasReminder">bool</param>
        /// <param name="Id">便签Id</param>
        /// <returns>受影响行数</returns>
        public int UpdateHasReminder(bool HasReminder, Guid Id)
        {
            // Single-flag update that also bumps ModifyTime; the flag is bound as a bool, matching
            // how InitModel reads HasReminder back with Convert.ToBoolean.
            string sql = "UPDATE Note SET HasReminder = @HasReminder, ModifyTime = @ModifyTime WHERE Id = @Id";
            try
            {
                SQLiteParameter[] para = {new SQLiteParameter("@HasReminder",HasReminder),
                                             new SQLiteParameter("@ModifyTime",DateTimeConverter.LocalTime2GreenwishTime(DateTime.Now)),
                                             new SQLiteParameter("@Id",Id.ToString())};
                return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, sql, para);
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "自动保存便签是否设有提醒状态数据时数据库错误：" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 更新便签是否移入回收站状态
        /// </summary>
        /// <param name="IsTrash">bool</param>
        /// <param name="Id">便签Id</param>
        /// <returns>受影响行数</returns>
        public int UpdateIsTrash(bool IsTrash, Guid Id)
        {
            // Moves one note into or out of the trash by flag alone; trash listings then find it
            // through the IsTrash = 1 filter used by GetTrashNotes.
            string sql = "UPDATE Note SET IsTrash = @IsTrash, ModifyTime = @ModifyTime WHERE Id = @Id";
            try
            {
                SQLiteParameter[] para = {new SQLiteParameter("@IsTrash",IsTrash),
                                             new SQLiteParameter("@ModifyTime",DateTimeConverter.LocalTime2GreenwishTime(DateTime.Now)),
                                             new SQLiteParameter("@Id",Id.ToString())
                                         };
                return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, sql, para);
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "自动保存便签模板移入回收站状态数据时数据库错误：" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 更新便签Tag
        /// </summary>
        /// <param name="tags">string</param>
        /// <param name="Id">便签Id</param>
        /// <returns>受影响行数</returns>
        public int UpdateTags(string tags, Guid Id)
        {
            // The tags string is stored exactly as passed, while InitModel rebuilds it with new
            // Tag(string), so callers must pass text in the format Tag's constructor reads, as
            // Insert does with info.Tag.ToString().
            string sql = "UPDATE Note SET Tag = @Tag, ModifyTime = @ModifyTime WHERE Id = @Id";
            try
            {
                SQLiteParameter[] para = {new SQLiteParameter("@Tag",tags),
                                             new SQLiteParameter("@ModifyTime",DateTimeConverter.LocalTime2GreenwishTime(DateTime.Now)),
                                             new SQLiteParameter("@Id",Id.ToString())
                                         };
                return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, sql, para);
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "自动保存便签Tag数据时数据库错误：" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 将模板下的便签移入回收站
        /// </summary>
        /// <param name="tran">事务</param>
        /// <param name="PId">模板Id</param>
        /// <returns>受影响行数</returns>
        public int UpdateMemoboardToTrash(SQLiteTransaction tran, Guid PId)
        {
            // Marks every note under the given PId as trashed in one statement; IsTrash = 1 is a
            // literal, so only ModifyTime and PId are bound.
            string sql = "UPDATE Note SET IsTrash = 1, ModifyTime = @ModifyTime WHERE PId = @PId";
            try
            {
                SQLiteParameter[] para = {new SQLiteParameter("@ModifyTime",DateTimeConverter.LocalTime2GreenwishTime(DateTime.Now)),
                                          new SQLiteParameter("@PId",PId.ToString())
                                         };
                // There is no fallback to a default connection here, so this method is meant to
                // run inside a transaction the caller opened and will commit or roll back.
                return SQLiteHelper.ExecuteNonQuery(tran, CommandType.Text, sql, para);
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "自动移入便签到回收站状态数据时数据库错误：" + ex.Message);
                return 0;
            }
        }
        #endregion

        #region 查
        /// <summary>
        /// 获取便签的一些信息
        /// </summary>
        /// <param name="Id">便签Id</param>
        /// <returns>便签信息</returns>
        public NoteModel GetEntity(Guid Id)
        {
            try
            {
                // Looks up one note by Id; the Guid text is placed inside the quotes directly,
                // which matches how Insert stores Id as info.ID.ToString().
                string sql = "SELECT Id, PId, Position, Title, TitleFormat, Content, Rtf, Style, Color, Type, HasReminder, IsHidden, IsMini, IsTrash,"
                             + "IsTopmost, Size ,Tag, CreateTime, ModifyTime,Tansparency, Tilt, PIndex, IsLock FROM Note WHERE Id = '" + Id.ToString() + "' ORDER BY PIndex ";
                DataTable dt = SQLiteHelper.ExecuteDataset(sql).Tables[0];
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Only the first row is mapped; the ORDER BY PIndex just decides which row
                    // that is if more than one shares the Id. A null from InitModel also comes
                    // back as null here.
                    return InitModel(dt.Rows[0]);
                }
                return null;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "查询便签模板列表数据库错误：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取便签列表
        /// </summary>
        /// <param name="Pid">模板Id</param>
        /// <param name="type">排序方式</param>
        /// <returns>便签信息</returns>
        public List<NoteModel> GMemoboardModelNotes(Guid Pid, SortType type)
        {
            // Lists the non-trashed notes of one parent PId in the order chosen by SortType; the
            // PId filter is added inside each sort branch, not in the base query.
            string sql = "SELECT Id, PId, Position, Title, TitleFormat, Content, Rtf, Style, Color, Type, HasReminder, IsHidden, IsMini, IsTrash,"
                         + "IsTopmost, Size ,Tag, CreateTime, ModifyTime,Tansparency, Tilt, PIndex, IsLock FROM Note WHERE IsTrash <> 1 ";
            try
            {
                // The four Newest/Oldest types map to CreateTime or ModifyTime with DESC or ASC,
                // e.g. SortType.ModifyNewest gives "AND PId = '...' ORDER BY ModifyTime DESC".
                if (type == SortType.CreateNewest)
                {
                    sql += " AND PId = '" + Pid.ToString() + "' ORDER BY CreateTime DESC";
                }
                else if (type == SortType.CreateOldest)
                {
                    sql += " AND PId = '" + Pid.ToString() + "' ORDER BY CreateTime ASC";
                }
                else if (type == SortType.ModifyNewest)
                {
                    sql += " AND PId = '" + Pid.ToString() + "' ORDER BY ModifyTime DESC";
                }
                else if (type == SortType.ModifyOldest)
                {
                    sql += " AND PId = '" + Pid.ToString() + "' ORDER BY ModifyTime ASC";
                }
                else if (type == SortType.CreateTime || type == SortType.ModifyTime || type == SortType.Title || type == SortType.Color)
                {
                    // The enum name becomes the column name, so SortType.Title yields "ORDER BY
                    // Title" and SortType.Color yields "ORDER BY Color"; renaming one of these
                    // enum members changes the SQL.
                    sql += " AND PId = @PId ORDER BY " + type.ToString();
                }

                // The @PId parameter is always bound, though only the last branch's SQL refers to
                // it; the quoted branches carry the Guid text inline instead.
                DataTable dt = SQLiteHelper.ExecuteDataset(SQLiteHelper.GetConnectionStr(), CommandType.Text, sql, new SQLiteParameter[] { new SQLiteParameter("@PId", Pid.ToString()) }).Tables[0];
                List<NoteModel> reList = new List<NoteModel>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // InitModel returns null for a row it cannot map, so the list may hold
                        // null entries rather than skipping such rows.
                        reList.Add(InitModel(dr));
                    }
                }
                return reList;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "根据模板查询便签列表数据库错误：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取便签列表
        /// </summary>
        /// <param name="IsMatchingCase">是否区分大小写</param>
        /// <param name="type">查询方式</param>
        /// <param name="Conditions">查询条件</param>
        /// <returns>便签信息</returns>
        public List<NoteModel> GMemoboardModelNotes(bool IsMatchingCase, SearchType type, string Conditions)
        {
            // Text search over non-trashed notes across all parents; type decides which of Title,
            // Content and Tag are matched.
            string sql = "SELECT Id, PId, Position, Title, TitleFormat, Content, Rtf, Style, Color, Type, HasReminder, IsHidden, IsMini, IsTrash,"
                         + "IsTopmost, Size ,Tag, CreateTime, ModifyTime,Tansparency, Tilt, PIndex, IsLock FROM Note WHERE IsTrash <> 1 ";
            try
            {
                // The search text is wrapped for a substring match, e.g. "abc" becomes "%abc%";
                // any % or _ inside Conditions acts as an SQLite LIKE wildcard too.
                SQLiteParameter[] para = { new SQLiteParameter("@Conditions", "%" + Conditions + "%") };
                // A SearchType outside these four adds no LIKE clause, so every non-trashed note
                // is returned.
                if (type == SearchType.TitleOrContentOrTag)
                {
                    sql += " AND (Title LIKE @Conditions OR Content LIKE @Conditions OR Tag LIKE @Conditions)";
                }
                else if (type == SearchType.Content)
                {
                    sql += " AND Content LIKE @Conditions ";
                }
                else if (type == SearchType.Tag)
                {
                    sql += " AND Tag LIKE @Conditions ";
                }
                else if (type == SearchType.Title)
                {
                    sql += " AND Title LIKE @Conditions ";
                }

                if (IsMatchingCase)
                {
                    SQLiteHelper.ExecuteNonQuery("PRAGMA case_sensitive_like=true");
                }
                else
                {
                    SQLiteHelper.ExecuteNonQuery("PRAGMA case_sensitive_like=false");
                }
                DataTable dt = SQLiteHelper.ExecuteDataset(SQLiteHelper.GetConnectionStr(), CommandType.Text, sql, para).Tables[0];
                List<NoteModel> reList = new List<NoteModel>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        reList.Add(InitModel(dr));
                    }
                }
                return reList;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "根据模板查询便签列表数据库错误：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取便签列表
        /// </summary>
        /// <param name="Pid">模板Id</param>
        /// <returns>memoboard信息</returns>
        public List<NoteModel> GMemoboardModelNotes(Guid Pid)
        {
            // Lists one parent's non-trashed notes in PIndex order, with the Guid text placed
            // inside the quotes directly.
            string sql = "SELECT Id, PId, Position, Title, TitleFormat, Content, Rtf, Style, Color, Type, HasReminder, IsHidden, IsMini, IsTrash,"
                         + "IsTopmost, Size ,Tag, CreateTime, ModifyTime,Tansparency, Tilt, PIndex, IsLock FROM Note WHERE IsTrash <> 1 AND PId = '" + Pid.ToString() + "' ORDER BY PIndex";
            try
            {
                DataTable dt = SQLiteHelper.ExecuteDataset(sql).Tables[0];
                List<NoteModel> reList = new List<NoteModel>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        reList.Add(InitModel(dr));
                    }
                }
                return reList;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "根据模板查询便签列表数据库错误：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns every note, trashed or not, in PIndex order; dbpath lets the same mapping read
        /// another database file.
        /// </summary>
        public List<NoteModel> GetAllDataList(string dbpath)
        {
            string sql = "SELECT Id, PId, Position, Title, TitleFormat, Content, Rtf, Style, Color, Type, HasReminder, IsHidden, IsMini, IsTrash,"
                           + "IsTopmost, Size ,Tag, CreateTime, ModifyTime,Tansparency, Tilt, PIndex, IsLock FROM Note ORDER BY PIndex ";
            try
            {
                DataTable dt = null;
                // An empty or null dbpath uses SQLiteHelper's default connection, any other value
                // is passed to GetConnectionStr(dbpath).
                if (string.IsNullOrEmpty(dbpath))
                {
                    dt = SQLiteHelper.ExecuteDataset(sql).Tables[0];
                }
                else
                {
                    dt = SQLiteHelper.ExecuteDataset(SQLiteHelper.GetConnectionStr(dbpath), CommandType.Text, sql).Tables[0];
                }
                List<NoteModel> reList = new List<NoteModel>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        reList.Add(InitModel(dr));
                    }
                }
                return reList;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "查询所有便签数据库错误：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Shortcut for the default database: an empty dbpath makes the full overload use
        /// SQLiteHelper's default connection.
        /// </summary>
        public List<NoteModel> GMemoboardModelNotes(List<Guid> Pid, bool isHaveLockNote)
        {
            return GMemoboardModelNotes(string.Empty, Pid, isHaveLockNote);
        }

        public List<NoteModel> GMemoboardModelNotes(string dbpath, List<Guid> Pid, bool isHaveLockNote)
        {
            try
            {
                // The parent IDs are joined into an IN list, e.g. two Guids a and b give "PId in
                // ('a','b')"; an empty list gives "PId in ('')", which matches only rows whose PId
                // is an empty string.
                string sql = "SELECT Id, PId, Position, Title, TitleFormat, Content, Rtf, Style, Color, Type, HasReminder, IsHidden, IsMini, IsTrash,IsTopmost, Size ,Tag, CreateTime, ModifyTime,Tansparency, Tilt, PIndex, IsLock FROM Note WHERE IsTrash <> 1 AND PId in ('" + string.Join("','", Pid) + "')";
                // Without isHaveLockNote the locked notes are filtered out in SQL, so they never
                // reach InitModel or its DES.DecryptDES step.
                if (!isHaveLockNote)
                {
                    sql += " AND IsLock = 0";
                }
                DataTable dt = null;
                if (string.IsNullOrEmpty(dbpath))
                {
                    dt = SQLiteHelper.ExecuteDataset(sql).Tables[0];
                }
                else
                {
                    dt = SQLiteHelper.ExecuteDataset(SQLiteHelper.GetConnectionStr(dbpath), CommandType.Text, sql).Tables[0];
                }
                List<NoteModel> reList = new List<NoteModel>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        reList.Add(InitModel(dr));
                    }
                }
                return reList;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "便签查询便签列表错误：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取便签列表
        /// </summary>
        /// <param name="type">特殊列表类型</param>
        /// <param name="isHaveLockNote">是否包含加锁便签</param>
        /// <returns>便签信息</returns>
        public List<NoteModel> GMemoboardModelNotes(SpecialMemoType type, bool isHaveLockNote)
        {
            // Shortcut for the default database: an empty dbpath makes the full overload use
            // SQLiteHelper's default connection.
            return GMemoboardModelNotes(string.Empty, type, isHaveLockNote);
        }

        /// <summary>
        /// 获取便签列表
        /// </summary>
        /// <param name="dbpath">数据库路径</param>
        /// <param name="type">特殊列表类型</param>
        /// <param name="isHaveLockNote">是否包含加锁便签</param>
        /// <returns>便签信息</returns>
        public List<NoteModel> GMemoboardModelNotes(string dbpath, SpecialMemoType type, bool isHaveLockNote)
        {
            try
            {
                // Picks a fixed view: Reminder is non-trashed notes with a reminder, Trash is
                // every trashed note, Desktop is non-trashed notes whose PId equals the Desktop ID
                // from PicklistServer.
                string sql = "SELECT Id, PId, Position, Title, TitleFormat, Content, Rtf, Style, Color, Type, HasReminder, IsHidden, IsMini, IsTrash,IsTopmost, Size ,Tag, CreateTime, ModifyTime,Tansparency, Tilt, PIndex, IsLock FROM Note ";
                if (type == SpecialMemoType.Reminder)
                {
                    sql += " WHERE HasReminder = 1 AND IsTrash <> 1";
                }
                else if (type == SpecialMemoType.Trash)
                {
                    sql += " WHERE IsTrash = 1 ";
                }
                else if (type == SpecialMemoType.Desktop)
                {
                    // The Desktop parent ID is looked up from PicklistServer on every call rather
                    // than passed in.
                    sql += " WHERE IsTrash <> 1 AND PId = '" + PicklistServer.GetSpecialMemoID(SpecialMemoType.Desktop).ToString() + "'";
                }
                // The lock filter is appended with AND, relying on the WHERE clause added by one
                // of the three branches above.
                if (!isHaveLockNote)
                {
                    sql += " AND IsLock = 0";
                }
                DataTable dt = null;
                if (string.IsNullOrEmpty(dbpath))
                {
                    dt = SQLiteHelper.ExecuteDataset(sql).Tables[0];
                }
                else
                {
                    dt = SQLiteHelper.ExecuteDataset(SQLiteHelper.GetConnectionStr(dbpath), CommandType.Text, sql).Tables[0];
                }
                List<NoteModel> reList = new List<NoteModel>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        reList.Add(InitModel(dr));
                    }
                }
                return reList;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "查询便签模板列表数据库错误：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Builds a flat table of eight columns (Id, PId, Title, Content, CreateTime, ModifyTime,
        /// Color, IsLock) for list views, not NoteModel objects.
        /// </summary>
        public DataTable GMemoboardModelNotesDetail(List<Guid> Pid, bool isHaveLockNote)
        {
            try
            {
                string sql = "SELECT Id, PId, Title, Content, CreateTime, ModifyTime, Color, IsLock FROM Note";
                // "Pid" here and "PId" elsewhere name the same column, since SQLite column names
                // are not case-sensitive; the Guid list is joined into an IN clause as in the
                // other list queries.
                sql = sql + " WHERE IsTrash <> 1 AND Pid in ('" + string.Join("','", Pid) + "') ";
                if (!isHaveLockNote)
                {
                    sql += " AND IsLock = 0";
                }
                DataTable dt = SQLiteHelper.ExecuteDataset(sql).Tables[0];
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Rows are edited in place so the returned table shows times run through
                        // GreenwishTime2LocalTime.
                        dr["CreateTime"] = DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dr["CreateTime"].ToString()));
                        dr["ModifyTime"] = DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dr["ModifyTime"].ToString()));
                        // Unlike InitModel, this path runs Content and Title of locked rows
                        // through DES.DecryptDES without first checking
                        // UserServer().HasPassword(), and it creates a new UserServer for each
                        // call.
                        if (Convert.ToBoolean(dr["IsLock"].ToString()))
                        {
                            dr["Content"] = DES.DecryptDES(dr["Content"].ToString(), new UserServer().GetDESPassword());
                            dr["Title"] = DES.DecryptDES(dr["Title"].ToString(), new UserServer().GetDESPassword());
                        }
                    }
                }
                return dt;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "列表查询便签数据库错误：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Unlike the other parent-list queries this one has no IsTrash filter, so trashed notes
        /// under the given parents are included.
        /// </summary>
        public List<NoteModel> GetNotesModelDetail(List<Guid> Pid, bool isHaveLockNote)
        {
            try
            {
                string sql = "SELECT Id, PId, Position, Title, TitleFormat, Content, Rtf, Style, Color, Type, HasReminder, IsHidden, IsMini, IsTrash,"
                               + "IsTopmost, Size ,Tag, CreateTime, ModifyTime,Tansparency, Tilt, PIndex, IsLock";
                sql = sql + " FROM Note WHERE Pid in ('" + string.Join("','", Pid) + "') ";
                if (!isHaveLockNote)
                {
                    sql += " AND IsLock = 0";
                }
                DataTable dt = SQLiteHelper.ExecuteDataset(sql).Tables[0];
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Only Title is handled here; Content and Rtf of locked rows are handled
                        // afterwards by InitModel when it maps each row.
                        if (Convert.ToBoolean(dr["IsLock"].ToString()))
                        {
                            dr["Title"] = DES.DecryptDES(dr["Title"].ToString(), new UserServer().GetDESPassword());
                        }
                    }
                }
                List<NoteModel> reList = new List<NoteModel>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        reList.Add(InitModel(dr));
                    }
                }
                return reList;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "获取便签模板列表数据库错误：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Flat-table counterpart of GMemoboardModelNotes(string, SpecialMemoType, bool), with the
        /// same three views and lock filter, returning eight columns with times and locked text
        /// already converted.
        /// </summary>
        public DataTable GMemoboardModelNotesListDetail(SpecialMemoType type, bool isHaveLockNote)
        {
            try
            {
                string sql = "SELECT Id, PId, Title, Content, CreateTime, ModifyTime, Color, IsLock FROM Note";
                if (type == SpecialMemoType.Reminder)
                {
                    sql += " WHERE HasReminder = 1 AND IsTrash <> 1";
                }
                else if (type == SpecialMemoType.Trash)
                {
                    sql += " WHERE IsTrash = 1 ";
                }
                else if (type == SpecialMemoType.Desktop)
                {
                    sql = sql + " WHERE IsTrash <> 1 AND PId = '" + PicklistServer.GetSpecialMemoID(SpecialMemoType.Desktop).ToString() + "'";
                }
                if (!isHaveLockNote)
                {
                    sql += " AND IsLock = 0";
                }
                DataTable dt = SQLiteHelper.ExecuteDataset(sql).Tables[0];
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        dr["CreateTime"] = DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dr["CreateTime"].ToString()));
                        dr["ModifyTime"] = DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dr["ModifyTime"].ToString()));
                        // Locked rows have Content and Title run through DES.DecryptDES with the
                        // key from a new UserServer, as in GMemoboardModelNotesDetail.
                        if (Convert.ToBoolean(dr["IsLock"].ToString()))
                        {
                            dr["Content"] = DES.DecryptDES(dr["Content"].ToString(), new UserServer().GetDESPassword());
                            dr["Title"] = DES.DecryptDES(dr["Title"].ToString(), new UserServer().GetDESPassword());
                        }
                    }
                }
                return dt;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "列表查询便签数据库错误：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取带有提醒功能的便签列表
        /// </summary>
        /// <returns>带有提醒功能的便签列表</returns>
        public List<NoteModel> GReminderModelNotes()
        {
            // Non-trashed notes with a reminder set, across all parents; unlike the Reminder view
            // above, the flags are bound as bool parameters rather than written as literals.
            string sql = "SELECT Id, PId, Position, Title, TitleFormat, Content, Rtf, Style, Color, Type, HasReminder, IsHidden, IsMini, IsTrash,"
                           + "IsTopmost, Size, Tag, CreateTime, ModifyTime,Tansparency, Tilt, PIndex, IsLock FROM Note WHERE HasReminder = @HasReminder AND IsTrash = @IsTrash";
            try
            {
                SQLiteParameter[] para = { new SQLiteParameter("@HasReminder",true), new SQLiteParameter("@IsTrash",false)};
                DataTable dt = SQLiteHelper.ExecuteDataset(SQLiteHelper.GetConnectionStr(), CommandType.Text, sql, para).Tables[0];
                List<NoteModel> reList = new List<NoteModel>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        reList.Add(InitModel(dr));
                    }
                }
                return reList;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "获取带有提醒功能的便签列表时数据库错误：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取回收站便签列表
        /// </summary>
        /// <returns>回收站便签列表</returns>
        public List<NoteModel> GetTrashNotes()
        {
            // Every trashed note across all parents, with no lock filter and no ORDER BY;
            // DeleteTrashNotes uses this list to decide which rows to remove.
            string sql = "SELECT Id, PId, Position, Title, TitleFormat, Content, Rtf, Style, Color, Type, HasReminder, IsHidden, IsMini, IsTrash,"
                           + "IsTopmost, Size, Tag, CreateTime, ModifyTime,Tansparency, Tilt, PIndex, IsLock FROM Note WHERE IsTrash = 1";
            try
            {
                DataTable dt = SQLiteHelper.ExecuteDataset(sql).Tables[0];
                List<NoteModel> reList = new List<NoteModel>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        reList.Add(InitModel(dr));
                    }
                }
                return reList;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "获取回收站便签列表时数据库错误：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取便签列表
        /// </summary>
        /// <returns>便签列表</returns>
        public List<NoteModel> GetEntityList()
        {
            // Every note in the table, trashed or not, in whatever order SQLite returns.
            string sql = "SELECT Id, PId, Position, Title, TitleFormat, Content, Rtf, Style, Color, Type, HasReminder, IsHidden, IsMini, IsTrash,"
                              + "IsTopmost, Size, Tag, CreateTime, ModifyTime,Tansparency, Tilt, PIndex, IsLock FROM Note";
            try
            {
                DataTable dt = SQLiteHelper.ExecuteDataset(sql).Tables[0];
                List<NoteModel> reList = new List<NoteModel>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        reList.Add(InitModel(dr));
                    }
                }
                return reList;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "获取便签列表时数据库错误：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取便签列表
        /// </summary>
        /// <returns>便签列表</returns>
        public List<NoteModel> GetEntityList(List<Guid> IdList)
        {
            try
            {
                // The IDs go into {0} between the quotes, e.g. two Guids a and b give "Id
                // IN('a','b')"; an empty list gives "Id IN('')", which matches only rows whose Id
                // is an empty string.
                string sql = string.Format("SELECT Id, PId, Position, Title, TitleFormat, Content, Rtf, Style, Color, Type, HasReminder, IsHidden, IsMini, IsTrash,"
                                                 + "IsTopmost, Size, Tag, CreateTime, ModifyTime,Tansparency, Tilt, PIndex, IsLock FROM Note WHERE Id IN('{0}')", string.Join("','", IdList));
                DataTable dt = SQLiteHelper.ExecuteDataset(sql).Tables[0];
                List<NoteModel> reList = new List<NoteModel>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        reList.Add(InitModel(dr));
                    }
                }
                return reList;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "获取便签列表时数据库错误：" + ex.Message);
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Turns one Note row into a NoteModel; each read method that returns a list of NoteModel
        /// relies on it, so a change to the column format here must match what the write methods
        /// store.
        /// </summary>
        private NoteModel InitModel(DataRow dr)
        {
            try
            {
                NoteModel reModel = new NoteModel();
                // Id and PId must parse as Guids; a malformed value throws, which makes this
                // method log and return null for that row.
                reModel.ID = new Guid(dr["Id"].ToString());
                reModel.PID = new Guid(dr["PId"].ToString());
                reModel.Position = new Position(dr["Position"].ToString());
                reModel.Title = dr["Title"].ToString();
                reModel.TitleFormat = new TextboxStyle(dr["TitleFormat"].ToString());
                reModel.Style = dr["Style"].ToString();
                reModel.Color = new NoteColor(dr["Color"].ToString());
                reModel.IsHidden = Convert.ToBoolean(dr["IsHidden"].ToString());
                reModel.IsMini = Convert.ToBoolean(dr["IsMini"].ToString());
                reModel.IsTrash = Convert.ToBoolean(dr["IsTrash"].ToString());
                // Type and Tansparency are stored as integer indexes and resolved back to picklist
                // entries through PicklistServer, the reverse of the .Index values bound by Insert
                // and Update.
                reModel.NoteType = PicklistServer.GPicklistModel(Convert.ToInt32(dr[("Type")].ToString()), "Type", "Type");
                reModel.HasReminder = Convert.ToBoolean(dr["HasReminder"]);
                reModel.IsTopmost = Convert.ToBoolean(dr["IsTopmost"]);
                reModel.Size = new Position(dr["Size"].ToString());
                reModel.Tag = new Tag(dr["Tag"].ToString());
                reModel.Tilt = Convert.ToDouble(dr["Tilt"].ToString());
                // Stored times are run through GreenwishTime2LocalTime, the counterpart of the
                // LocalTime2GreenwishTime conversion used by every write.
                reModel.CreateTime = DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dr["CreateTime"].ToString()));
                reModel.ModifyTime = DateTimeConverter.GreenwishTime2LocalTime(Convert.ToDateTime(dr["ModifyTime"].ToString()));
                reModel.Tansparency = PicklistServer.GPicklistModel(Convert.ToInt32(dr["Tansparency"]), "Type", "Tansparency");
                reModel.IsLock = Convert.ToBoolean(dr["IsLock"]);

                // Locked notes are run through DES.DecryptDES only when UserServer reports a
                // password; a locked note without one falls to the else branch and keeps its
                // stored text as is.
                if (reModel.IsLock && new UserServer().HasPassword())
                {
                    // An empty stored value is not passed to DES.DecryptDES, which matters because
                    // the update methods store an empty Content for locked notes; in that case
                    // reModel.Content stays at whatever NoteModel's constructor sets.
                    if (!string.IsNullOrEmpty(dr["Content"].ToString()))
                    {
                        reModel.Content = DES.DecryptDES(dr["Content"].ToString(), new UserServer().GetDESPassword());
                    }
                    if (!string.IsNullOrEmpty(dr["Rtf"].ToString()))
                    {
                        // Rtf follows the same rule as Content: non-empty stored text is run
                        // through DES.DecryptDES with a fresh UserServer's key.
                        reModel.Rtf = DES.DecryptDES(dr["Rtf"].ToString(), new UserServer().GetDESPassword());
                    }
                }
                else
                {
                    // Unlocked notes, and locked notes when no password is set, get Content and
                    // Rtf exactly as stored.
                    reModel.Content = dr["Content"].ToString();
                    reModel.Rtf = dr["Rtf"].ToString();
                }
                return reModel;
            }
            catch (Exception ex)
            {

                // Any failure in mapping logs the error and returns null; callers then receive
                // null in place of that note.
                TxtLog.AsynLog(LogSeverity.ERROR, "NoteServer的初始化Model时出错：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 删除回收站便签
        /// </summary>
        /// <returns></returns>
        public int DeleteTrashNotes()
        {
            // Permanently removes every trashed note, then drops their reminders from ReminderList
            // and records both sets of IDs in LogServer.
            List<NoteModel> noteModels = new List<NoteModel>();
            List<ReminderModel> reminderModels = new List<ReminderModel>();
            try
            {
                noteModels = GetTrashNotes();
                // Reminders are looked up before the DELETE runs, while the note IDs are still
                // known; if GetTrashNotes returned null, this line throws and the method returns 0
                // without deleting anything.
                reminderModels = new ReminderServer().GNoteModelsReminder(noteModels.Select(s => s.ID).ToList());
                string ids = string.Join("','", noteModels.Select(s => s.ID).ToArray());
                // The IsTrash = 1 condition keeps the delete to trashed rows even if a note was
                // restored between the read and this statement.
                string sql = "DELETE FROM Note WHERE Id IN('" + ids + "') AND IsTrash = 1";
                int reDeleteNo = SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, sql);
                // ReminderList entries are removed by NoteID only after the database delete has
                // run, so an exception in the delete leaves them in place.
                foreach (var reminder in reminderModels)
                {
                    ReminderList.Delete(reminder.NoteID);
                }
                // Logging failures are swallowed here so that they cannot turn a completed delete
                // into a 0 result.
                try
                {
                    LogServer log = new LogServer();
                    log.Save(string.Join(",", reminderModels.Select(s => s.NoteID).ToList()), LogType.ReminderDelete);
                    log.Save(string.Join(",", noteModels.Select(s => s.ID).ToList()), LogType.NoteDelete);
                }
                catch { }
                return reDeleteNo;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "删除便签时数据库错误：" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 删除便签
        /// </summary>
        /// <returns></returns>
        public int Delete(List<Guid> IDs, string filePath)
        {
            // Deletes the given notes and their Memoboard rows from the database at filePath, and
            // for the default database also clears their reminders and logs the deletion.
            List<NoteModel> noteModels = new List<NoteModel>();
            List<ReminderModel> reminderModels = new List<ReminderModel>();
            try
            {
                // Notes and reminders are read with the default connection regardless of filePath;
                // they are only used in the branch that runs when filePath is empty.
                noteModels = GetEntityList(IDs);
                reminderModels = new ReminderServer().GNoteModelsReminder(noteModels.Select(s => s.ID).ToList());
                string ids = string.Join("','", IDs);
                // Two statements run in one command: the Note rows by Id and the Memoboard rows
                // whose NoteID is in the same list.
                string sql = "DELETE FROM Note WHERE Id IN('" + ids + "')" + "; DELETE FROM Memoboard WHERE NoteID IN('" + ids + "')";
                int reDeleteNo = SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(filePath), CommandType.Text, sql);
                // Reminder removal and logging run only for the default database, so deleting from
                // another file leaves ReminderList and the log unchanged.
                if (string.IsNullOrEmpty(filePath))
                {
                    foreach (var reminder in reminderModels)
                    {
                        ReminderList.Delete(reminder.NoteID);
                    }
                    try
                    {
                        LogServer log = new LogServer();
                        log.Save(string.Join(",", reminderModels.Select(s => s.NoteID).ToList()), LogType.ReminderDelete);
                        log.Save(string.Join(",", noteModels.Select(s => s.ID).ToList()), LogType.NoteDelete);
                    }
                    catch { }
                }
                // The value is whatever SQLiteHelper.ExecuteNonQuery reports for the two-statement
                // command; any exception instead yields 0 after logging.
                return reDeleteNo;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.ERROR, "删除便签时数据库错误：" + ex.Message);
                return 0;
            }
        }


    }
}
