using System;
using System.Data;
using System.Data.SQLite;

namespace com.Drareno.SqliteServer
{
    /// <summary>
    /// The password that locks notes, kept in the User table (one row, ID 1). It is also the DES
    /// key of locked notes. No row, or an empty password, means none is set.
    /// </summary>
    public class UserServer
    {
        public bool HasPassword()
        {
            return !string.IsNullOrEmpty(GetDESPassword());
        }

        /// <summary>The stored password, or "" when none is set.</summary>
        public string GetDESPassword()
        {
            object password = SQLiteHelper.ExecuteScalar("SELECT Password FROM User WHERE ID = 1");
            return password == null ? string.Empty : password.ToString();
        }

        /// <summary>Stores the password (replacing any earlier one).</summary>
        public int SetPassword(string password)
        {
            SQLiteParameter[] para = { new SQLiteParameter("@Password", password) };
            return SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text,
                "INSERT OR REPLACE INTO User (ID, Password) VALUES (1, @Password)", para);
        }
    }
}
