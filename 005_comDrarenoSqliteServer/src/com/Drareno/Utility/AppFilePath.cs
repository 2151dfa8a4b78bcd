using System;
using System.Windows;

namespace com.Drareno.Utility
{
    public class AppFilePath
    {
        /// <summary>
        /// The path ends with a separator, so file names such as DBName can be appended to it
        /// directly.
        /// </summary>
        public static readonly string DBPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"/Drareno/SoNote/";

        public static readonly string DBName = "Notes.ens";

        /// <summary>
        /// The sync copy of the database: its local file and its title on Google Drive.
        /// </summary>
        public static readonly string tempDBName = "NotesSync.ens";

        public static readonly string sqliteMime = "application/x-sqlite3";

        public static string GetTempDbFile()
        {
            return DBPath + tempDBName;
        }
    }
}
