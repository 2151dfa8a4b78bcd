/*
 * Reads and updates keyboard shortcut rows in the Hotkey table, mapping each row to a HotkeyModel
 * built from its ID, HotkeyTypeID, Action, Hotkey and HotkeyCode columns. Every method is static,
 * so callers need no instance. The read methods return null after a logged failure, while Update
 * returns the changed row count or 0.
 */
using com.Drareno.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using com.Drareno.Logging;

namespace com.Drareno.SqliteServer
{
    public class HotkeyServer
    {
        public HotkeyServer() { }


        /// <summary>
        /// 根据  ID 获取数据实体
        /// </summary>
        public static HotkeyModel GHotkeyModel(int Id)
        {
            try
            {
                // Looks a shortcut up by its ID; if several rows match, only the first is used.
                string strSql = "SELECT * FROM Hotkey WHERE ID=@ID";
                SQLiteParameter[] parameters = {
                    new SQLiteParameter("@ID", Id)
                    };
                DataTable dt = SQLiteHelper.ExecuteDataset(SQLiteHelper.GetConnectionStr(), CommandType.Text, strSql, parameters).Tables[0];
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Constructor arguments are ID, type ID, action, hotkey text and code text, in
                    // the same order GHotkeyModelList uses; a NULL numeric column throws and ends
                    // in a null result.
                    HotkeyModel model = new HotkeyModel(Convert.ToInt32(dt.Rows[0]["ID"]
                        ), Convert.ToInt32(dt.Rows[0]["HotkeyTypeID"]), dt.Rows[0]["Action"].ToString(), dt.Rows[0]["Hotkey"].ToString(), dt.Rows[0]["HotkeyCode"].ToString());
                    return model;
                }
                // Null is returned both for an unknown ID and after an error, so callers cannot
                // tell the two apart.
                return null;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "GHotkeyModel" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 修改快捷键
        /// </summary>
        public static int Update(HotkeyModel info)
        {
            try
            {
                // HotkeyTypeID is left unchanged, and the row is matched by ID, so an unknown ID
                // updates nothing and returns 0.
                string strSql = " UPDATE Hotkey SET Action=@Action,Hotkey=@Hotkey,HotkeyCode=@HotkeyCode WHERE ID=@ID";
                // The HotkeyCode column receives info.HotkeyCodeText, the text form that the read
                // methods pass back into the HotkeyModel constructor.
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@ID", info.Id),
					new SQLiteParameter("@Action", info.Action),					
					new SQLiteParameter("@Hotkey", info.Hotkey),
                    new SQLiteParameter("@HotkeyCode", info.HotkeyCodeText) 
					};

                return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, strSql, parameters);
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "update" + ex.Message);
                return 0;
            }
        }


        /// <summary>
        /// 获取快捷键列表
        /// </summary>
        public static List<HotkeyModel> GHotkeyModelList()
        {
            try
            {
                // No ORDER BY, so the list comes back in whatever order SQLite returns the rows.
                string strSql = "SELECT * FROM Hotkey";
                DataTable dt = SQLiteHelper.ExecuteDataset(strSql).Tables[0];
                List<com.Drareno.Model.HotkeyModel> hotkeyList = new List<HotkeyModel>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        HotkeyModel model = new HotkeyModel(Convert.ToInt32(dr["ID"]
                        ), Convert.ToInt32(dr["HotkeyTypeID"]), dr["Action"].ToString(), dr["Hotkey"].ToString(), dr["HotkeyCode"].ToString());
                        hotkeyList.Add(model);
                    }
                }
                // An empty table gives an empty list; null is returned only from the catch.
                return hotkeyList;
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "GHotkeyModelList" + ex.Message);
                return null;
            }
        }
    }
}
