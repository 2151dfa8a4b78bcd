/*
 * Keeps a history of search strings in the Findinfo table. GetEntityList returns them newest
 * first. Insert moves a repeated string to the top by deleting its old row and adding it again
 * with the next ID.
 */
using com.Drareno.Model;
using com.Drareno.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace com.Drareno.SqliteServer
{
    public class FindinfoServer
    {
        public FindinfoServer()
        { }
        #region 
     
		  /// <summary>
		/// 所有
		/// </summary>
		public List<FindinfoModel> GetEntityList()
		{
		    try{
				  // Highest ID first; since Insert gives each new entry max(ID)+1, this lists the
				  // most recent searches first.
				  string strSql = "SELECT * FROM Findinfo ORDER BY ID DESC ";
				  DataTable dt =SQLiteHelper.ExecuteDataset(strSql).Tables[0];
				  List <FindinfoModel>  list=new List<FindinfoModel>();
				  if(dt != null && dt.Rows.Count>0)
				  {
				     foreach(DataRow dr in dt.Rows)
					 {
				         // string.Format turns a NULL Info into an empty string instead of
				         // throwing, while int.Parse throws on a non-numeric ID and sends control
				         // to the catch.
				         list.Add( new FindinfoModel(int.Parse(dr["ID"].ToString()),string.Format("{0}",dr["Info"]))); 
					 }
				  }
				  return list;
             }
			catch(Exception ex){
			 com.Drareno.Logging.TxtLog.AsynLog(com.Drareno.Logging.LogSeverity.Error, "GetEntityList" + ex.Message);
			// Null means a logged failure; an empty table gives an empty list.
			return null;
			}
		}
		  #endregion

        #region 增加搜索关键字

        public int Insert(FindinfoModel info)
        {
            try
            {
                string strSql = "SELECT * FROM Findinfo WHERE Info=@Info";
                SQLiteParameter[] parameters = {
                    new SQLiteParameter("@Info", info.Info)
                    };
                DataTable dt = SQLiteHelper.ExecuteDataset(SQLiteHelper.GetConnectionStr(), CommandType.Text, strSql, parameters).Tables[0];
                // Deleting earlier copies first keeps the same text from being stored twice and
                // lets it take a new, higher ID.
                if (dt != null && dt.Rows.Count > 0)
                {
                    strSql = "DELETE FROM Findinfo WHERE Info=@Info";
                    SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, strSql, new SQLiteParameter[] { new SQLiteParameter("@Info", info.Info) });
                }
                // The ID is computed in SQL: 1 for an empty table, otherwise max(ID)+1. For
                // example, with IDs 3 and 7 the new row gets 8.
                strSql = "INSERT INTO Findinfo(ID,Info) VALUES((SELECT case when max(ID) is null THEN 0 + 1 else max(ID)+1 end FROM Findinfo),@Info)";
                return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, strSql, new SQLiteParameter[] { new SQLiteParameter("@Info", info.Info) });
            }
            catch (Exception ex)
            {
                TxtLog.AsynLog(LogSeverity.Error, "Insert" + ex.Message);
                return 0;
            }
        }

        #endregion
    }
}
