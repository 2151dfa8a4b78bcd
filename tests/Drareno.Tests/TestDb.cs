using System.IO;
using com.Drareno.SqliteServer;
using com.Drareno.Utility;

namespace Drareno.Tests
{
    /// <summary>
    /// A fresh main database for a test: TestDb.Fresh() deletes AppFilePath.DBPath + DBName and
    /// creates it again as the program does at start-up.
    /// </summary>
    internal static class TestDb
    {
        public static void Fresh()
        {
            if (File.Exists(AppFilePath.DBPath + AppFilePath.DBName))
            {
                File.Delete(AppFilePath.DBPath + AppFilePath.DBName);
            }
            NoteTable.Instance().Create();
        }
    }
}
