using System;
using System.IO;
using com.Drareno.Model;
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

        /// <summary>A note as NoteManager fills one in (no WPF types reached).</summary>
        public static NoteModel NewNote(Guid pid, string title, string content, string tag)
        {
            return new NoteModel
            {
                ID = GUIDEx.Get(), PID = pid, Position = new Position(10, 20), Size = new Position(200, 150),
                Title = title, TitleFormat = new TextboxStyle(string.Empty), Content = content, Rtf = string.Empty,
                Style = "None", Color = new NoteColor("#FFFFF59D"), NoteType = PicklistServer.GPicklistModel(1, "Type", "Type"),
                Tag = new Tag(tag), Tansparency = PicklistServer.GPicklistModel(2, "Type", "Tansparency")
            };
        }
    }
}
