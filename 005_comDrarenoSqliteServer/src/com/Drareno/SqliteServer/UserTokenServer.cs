using System;
using System.Data;
using System.Data.SQLite;
using com.Drareno.Model;

namespace com.Drareno.SqliteServer
{
    /// <summary>
    /// Saved Google sign-ins, one UserToken row per user name and kind. The tokens are encrypted
    /// with the notes' password (UserServer), which is "" while none is set.
    /// </summary>
    public class UserTokenServer
    {
        public string GetDESPassword()
        {
            return new UserServer().GetDESPassword();
        }

        /// <summary>The latest token saved for the user name and kind, or null.</summary>
        public UserModelTokenModel GetEntity(string userName, string kind)
        {
            SQLiteParameter[] para = { new SQLiteParameter("@UserName", userName), new SQLiteParameter("@Kind", kind) };
            DataTable dt = SQLiteHelper.ExecuteDataset(SQLiteHelper.GetConnectionStr(), CommandType.Text,
                "SELECT ID, UserName, Token, Kind FROM UserToken WHERE UserName = @UserName AND Kind = @Kind ORDER BY ID DESC", para).Tables[0];
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            DataRow dr = dt.Rows[0];
            return new UserModelTokenModel(Convert.ToInt32(dr["ID"]), dr["UserName"].ToString(), dr["Token"].ToString(), dr["Kind"].ToString());
        }

        /// <summary>Replaces the token of that user name and kind.</summary>
        public int Save(UserModelTokenModel model)
        {
            SQLiteParameter[] para = {
                new SQLiteParameter("@UserName", model.UserName),
                new SQLiteParameter("@Token", model.Token),
                new SQLiteParameter("@Kind", model.Kind) };
            SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text,
                "DELETE FROM UserToken WHERE UserName = @UserName AND Kind = @Kind", para);
            return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text,
                "INSERT INTO UserToken (UserName, Token, Kind) VALUES (@UserName, @Token, @Kind)", para);
        }
    }
}
