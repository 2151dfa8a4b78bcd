/*
 * Reads and writes the application's settings in the Config table through SQLiteHelper.
 * GConfigModel loads the first Config row into a ConfigModel. It parses stored text into
 * NoteColor, TextboxStyle and Position objects and resolves the stored Transparency number to a
 * picklist entry, then fills in the default language when none is stored. Each Update method
 * writes its own group of columns with no WHERE clause, so it changes every Config row, and
 * returns the affected row count, or 0 after logging an error. No state is kept between calls.
 */
using com.Drareno.Model;
using com.Drareno.Logging;
using com.Drareno.Utility;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace com.Drareno.SqliteServer
{
    /// <summary>
    /// Has no fields, so any instance can serve any call; every method builds its own SQL and goes
    /// through SQLiteHelper.
    /// </summary>
    public class ConfigServer
    {
        public ConfigServer() { }

        /// <summary>
        /// 返回配置信息实体
        /// </summary>
        /// <returns></returns>
        public com.Drareno.Model.ConfigModel GConfigModel()
        {
            try
            {
                // Every row is read but only the first is used below, so Config is treated as a
                // single-row table.
                string strSql = "SELECT * FROM Config";
                DataTable dt = SQLiteHelper.ExecuteDataset(strSql).Tables[0];
                // Created before the row check so that an empty table still yields a non-null
                // model with default field values, which then gets the default language.
                com.Drareno.Model.ConfigModel model = new com.Drareno.Model.ConfigModel();
                if (dt != null && dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    // Convert.ToInt32 and Convert.ToBoolean throw on a NULL or unparseable column;
                    // the catch below turns that into a logged error and a null result.
                    model.ID = Convert.ToInt32(dr["ID"]);
                    // A NULL Language column becomes an empty string through ToString(), which
                    // SetDefaultLanguageToConfig later replaces.
                    model.Language = dr["Language"].ToString();

                    // Colours, text styles and positions are stored as strings and parsed by their
                    // constructors; the update methods write them back with ToString(), so the two
                    // forms must stay compatible.
                    model.MemoBgColor = new NoteColor(dr["MemoBgColor"].ToString());
                    model.MemoBgImage = dr["MemoBgImage"].ToString();
                    model.MemoBgImageTileMode = Convert.ToInt32(dr["MemoBgImageTileMode"]);
                    model.IsShowRemind = Convert.ToBoolean(dr["IsShowRemind"]);
                    model.AutoRun = Convert.ToBoolean(dr["AutoRun"]);
                    model.ReminderSound = dr["ReminderSound"].ToString();
                    model.IsRepeatSound = Convert.ToBoolean(dr["IsRepeatSound"]);
                    model.SoundRepeatTimes = Convert.ToInt32(dr["SoundRepeatTimes"]);
                    model.ReminderSnooze = dr["ReminderSnooze"].ToString();

                    model.NoteColorType = Convert.ToInt32(dr["NoteColorType"]);
                    model.NoteColor = new NoteColor(dr["NoteBgColor"].ToString());
                    // The stored number is resolved through PicklistServer.GPicklistModel with the
                    // "NoteTransparency" and "Value" arguments; UpdatePreferences saves only the
                    // entry's Index back.
                    model.Transparency = PicklistServer.GPicklistModel(Convert.ToInt32(dr["Transparency"]), "NoteTransparency", "Value");
                    model.IsStayonTop = Convert.ToBoolean(dr["IsStayonTop"]);
                    model.TitleType = Convert.ToInt32(dr["TitleType"]);
                    model.Title = dr["Title"].ToString();
                    model.TitleFormat = new TextboxStyle(dr["TitleFormat"].ToString());
                    model.BodyType = Convert.ToInt32(dr["BodyType"]);
                    model.Body = dr["Body"].ToString();
                    model.BodyFormat = new TextboxStyle(dr["BodyFormat"].ToString());
                    model.NotepadDisplay = dr["NotepadDisplay"].ToString();
                    model.ToolsPosition = new Position(dr["ToolsPosition"].ToString());
                }
                // Runs on both the found and the empty path, after the row is read, so a stored
                // language is kept and only an empty one is replaced.
                SetDefaultLanguageToConfig(model);
                return model;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "configserver  GConfigModel" + ex.Message);
                // Null means a logged failure, unlike an empty table, which still returns a model.
                return null;
            }
        }

        /// <summary>
        /// 是否桌面显示
        /// </summary>  
        public bool GetIsShowDesktopNotes()
        {
            // Has no try/catch, so database errors reach the caller. A null scalar converts to
            // false, while a DBNull value makes Convert.ToBoolean throw.
            string strSql = "SELECT IsShowDesktopNotes FROM Config";
            return Convert.ToBoolean(SQLiteHelper.ExecuteScalar(strSql));
        }

        /// <summary>
        /// 修改便贴托盘位置
        /// </summary>
        public int UpdateToolsPosition(Position position)
        {
            try
            {
                String strSql = "UPDATE Config SET ToolsPosition=@ToolsPosition";
                SQLiteParameter[] parameters = {
                    new SQLiteParameter("@ToolsPosition", position.ToString())
                        };
                // The result is the changed row count, so 0 means either an empty Config table or
                // a logged failure.
                return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, strSql, parameters);
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "UpdateToolsPosition" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 更新显示状态
        /// </summary>
        /// <param name="IsShowDesktopNotes"></param>
        /// <returns></returns>
        public int UpdateIsShowDesktopNotes(bool IsShowDesktopNotes)
        {
            try
            {
                String strSql = "UPDATE Config SET IsShowDesktopNotes=@IsShowDesktopNotes";
                // The bool is passed as is; GetIsShowDesktopNotes reads it back with
                // Convert.ToBoolean.
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@IsShowDesktopNotes", IsShowDesktopNotes)
					};

                return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, strSql, parameters);
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "configserver   UpdateIsShowDesktopNotes" + ex.Message);
                return 0;
            }
        }

        #region 设置
        /// <summary>
        /// 修改桌面便贴背景
        /// </summary>
        public int UpdateConfigMemoBg(ConfigModel info)
        {
            try
            {
                // Only the three background columns are written; the other settings in info are
                // ignored.
                String strSql = "UPDATE Config SET MemoBgColor= @MemoBgColor,MemoBgImage= @MemoBgImage,MemoBgImageTileMode= @MemoBgImageTileMode";
                // info.MemoBgColor must be non-null, since its ToString() is called here;
                // otherwise the exception is logged and 0 is returned.
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@MemoBgColor", info.MemoBgColor.ToString()),
					new SQLiteParameter("@MemoBgImage", info.MemoBgImage),
					new SQLiteParameter("@MemoBgImageTileMode", info.MemoBgImageTileMode)
					};

                return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, strSql, parameters);
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "UpdateConfigMemoBg" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 修改提醒选项
        /// </summary>
        public int UpdateRemind(bool IsShowRemind)
        {
            try
            {
                string strSql = "UPDATE Config SET IsShowRemind= @IsShowRemind";
                // Only IsShowRemind changes; GConfigModel reads it back with Convert.ToBoolean.
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@IsShowRemind", IsShowRemind)
					};

                return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, strSql, parameters);
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "UpdateRemind" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 修改个人喜好
        /// </summary>
        public int UpdatePreferences(ConfigModel info)
        {
            try
            {
                // Covers the note and reminder preferences but not Language, the MemoBg columns,
                // IsShowRemind, ToolsPosition or IsShowDesktopNotes; no method of this class
                // writes Language.
                String strSql = "UPDATE Config SET AutoRun=@AutoRun,ReminderSound=@ReminderSound,IsRepeatSound= @IsRepeatSound,"
                                    + "SoundRepeatTimes= @SoundRepeatTimes,ReminderSnooze= @ReminderSnooze,NoteColorType=@NoteColorType,"
                                    + "NoteBgColor=@NoteBgColor,Transparency=@Transparency,"
                                    + "IsStayonTop=@IsStayonTop,TitleType=@TitleType,Title=@Title,TitleFormat=@TitleFormat,BodyType=@BodyType,"
                                    + "Body=@Body,BodyFormat=@BodyFormat,NotepadDisplay=@NotepadDisplay";
                // NoteColor, TitleFormat, BodyFormat and Transparency must be non-null because
                // ToString() or Index is read from them; Transparency is saved as its Index, the
                // number GConfigModel later passes back to GPicklistModel.
                SQLiteParameter[] parameters = {
                    new SQLiteParameter("@AutoRun", info.AutoRun),
                    new SQLiteParameter("@ReminderSound", info.ReminderSound),
                    new SQLiteParameter("@IsRepeatSound", info.IsRepeatSound),
                    new SQLiteParameter("@SoundRepeatTimes", info.SoundRepeatTimes),
                    new SQLiteParameter("@ReminderSnooze", info.ReminderSnooze),
                    new SQLiteParameter("@NoteColorType", info.NoteColorType),
                    new SQLiteParameter("@NoteBgColor", info.NoteColor.ToString()),
                    new SQLiteParameter("@Transparency", info.Transparency.Index),
                    new SQLiteParameter("@IsStayonTop", info.IsStayonTop),                
                    new SQLiteParameter("@TitleType", info.TitleType),
                    new SQLiteParameter("@Title", info.Title),
                    new SQLiteParameter("@TitleFormat", info.TitleFormat.ToString()),
                    new SQLiteParameter("@BodyType", info.BodyType),
                    new SQLiteParameter("@Body", info.Body),
                    new SQLiteParameter("@BodyFormat", info.BodyFormat.ToString()),
                    new SQLiteParameter("@NotepadDisplay", info.NotepadDisplay),
                };
                return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, strSql, parameters);
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "UpdatePreferences" + ex.Message);
                return 0;
            }
        }
        #endregion

        /// <summary>
        /// Replaces Language only when it is null or empty, using the row LanguageServer marks as
        /// default. If GetDefaultLanguage returns null after its own error, the property access
        /// throws and is logged here; the model keeps its empty language and GConfigModel still
        /// returns it.
        /// </summary>
        private void SetDefaultLanguageToConfig(ConfigModel model)
        {
            try
            {
                if (string.IsNullOrEmpty(model.Language))
                {
                    model.Language = new LanguageServer().GetDefaultLanguage().Language;
                }
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "SetDefaultLanguageToConfig" + ex.Message);
            }
        }
    }
}
