/*
 * Finds the Language row flagged IsDefault; ConfigServer uses it to fill an empty Language
 * setting.
 */
using com.Drareno.Model;
using System;
using System.Data;
using System.Data.SQLite;
using com.Drareno.Logging;

namespace com.Drareno.SqliteServer
{
    public class LanguageServer
    {
        public LanguageServer() { }

        /// <summary>
        /// 获取默认的语言
        /// </summary>
        public LanguageModel GetDefaultLanguage()
        {
            try
            {
                // If several rows have IsDefault set, only the first one returned is used.
                string strSql = "SELECT * FROM Language WHERE IsDefault=@IsDefault";
                SQLiteParameter[] parameters = {
                                      new SQLiteParameter("@IsDefault", true)
                                  };
                DataTable dt = SQLiteHelper.ExecuteDataset(SQLiteHelper.GetConnectionStr(), CommandType.Text, strSql, parameters).Tables[0];
                // Created before the row check, so with no default row the caller gets a model
                // with unset fields rather than null; null is returned only after a logged error.
                LanguageModel model = new LanguageModel();
                if (dt != null && dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    model.ID = Convert.ToInt32(dr["ID"]);
                    model.Language = dr["Language"].ToString();
                    model.IsDefault = Convert.ToBoolean(dr["IsDefault"]);
                }
                return model;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "GetDefaultLanguage" + ex.Message);
                return null;
            }
        }
    }
}
