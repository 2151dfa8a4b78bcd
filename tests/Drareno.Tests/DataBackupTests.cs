/*
 * Round-trips notes and boards between the working database and separate SQLite backup files. It
 * covers a chosen-board export imported into a reset database, two-way syncs that apply the
 * deletion log and keep the newer edit, and the deletion log's per-type append and clear. Each
 * test starts from TestDb.Fresh, and every backup path comes from TempFile with a random name, so
 * tests do not share rows or files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.Drareno.Model;
using com.Drareno.SqliteServer;
using com.Drareno.Utility;
using Xunit;

namespace Drareno.Tests
{
    public class DataBackupTests
    {
        /// <summary>
        /// Parent ID of notes that sit on the desktop rather than on a user board.
        /// </summary>
        private static readonly Guid Desktop = PicklistServer.GetSpecialMemoID(SpecialMemoType.Desktop);

        /// <summary>
        /// Only builds a random .ens path under the test root; the export it is passed to is what
        /// writes the file.
        /// </summary>
        private static string TempFile()
        {
            return Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N") + ".ens");
        }

        [Fact]
        public void ExportedNotesImportIntoAnotherDatabase()
        {
            TestDb.Fresh();
            MemoboardModel board = new MemoboardModel(Guid.NewGuid(), PicklistServer.GetSpecialMemoID(SpecialMemoType.TopLevel), "Home", new MemoPosition(string.Empty), false, DateTime.Now, DateTime.Now);
            new MemoboardServer().Insert(board);
            NoteModel onBoard = TestDb.NewNote(board.ID, "Board note", "x", "");
            NoteModel onDesktop = TestDb.NewNote(Desktop, "Desktop note", "y", "");
            new NoteServer().Insert(onBoard);
            new NoteServer().Insert(onDesktop);
            string file = TempFile();
            // The desktop ID is listed beside the board, so the desktop note is exported as well
            // as the board and its note.
            BackupControler.Export2DB(new List<Guid> { Desktop, board.ID }, true, file);

            // Resetting before the import means every read below can only be satisfied from the
            // backup file.
            TestDb.Fresh();
            BackupControler.Import2DB(file);
            Assert.Equal("Home", new MemoboardServer().GetEntity(board.ID).Caption);
            Assert.Equal("Board note", new NoteServer().GetEntity(onBoard.ID).Title);
            Assert.Equal("y", new NoteServer().GetEntity(onDesktop.ID).Content);
        }

        [Fact]
        public void SyncAppliesTheDeletionLogToTheCopy()
        {
            TestDb.Fresh();
            NoteServer notes = new NoteServer();
            NoteModel a = TestDb.NewNote(Desktop, "a", "", "");
            NoteModel b = TestDb.NewNote(Desktop, "b", "", "");
            NoteModel c = TestDb.NewNote(Desktop, "c", "", "");
            notes.Insert(a);
            notes.Insert(b);
            notes.Insert(c);
            notes.UpdateIsTrash(true, a.ID);
            notes.UpdateIsTrash(true, b.ID);
            string copy = TempFile();
            BackupControler.ExportAll2DB(true, copy);
            // The trashed notes reach the copy through a sync; then the trash is emptied.
            BackupControler.Sync(copy);
            // Sync leaves trashed notes in the copy: a and b are still there, so the count is 3,
            // not 1.
            Assert.Equal(3, notes.GetAllDataList(copy).Count);
            notes.DeleteTrashNotes();

            // After DeleteTrashNotes, this sync removes a and b from the copy too, leaving only c
            // on both sides.
            BackupControler.Sync(copy);
            Assert.Equal(new[] { c.ID }, notes.GetAllDataList(copy).Select(n => n.ID));
            Assert.Equal(new[] { c.ID }, notes.GetAllDataList(string.Empty).Select(n => n.ID));
        }

        [Fact]
        public void SyncCarriesNewerLocalEditsIntoTheCopy()
        {
            TestDb.Fresh();
            NoteServer notes = new NoteServer();
            NoteModel a = TestDb.NewNote(Desktop, "old title", "", "");
            notes.Insert(a);
            string copy = TempFile();
            BackupControler.ExportAll2DB(true, copy);
            // Backdates every note in the copy by a day, so the local edit made next is the newer
            // one and Sync should carry its title across rather than the copy's old one.
            SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(copy), System.Data.CommandType.Text, "UPDATE Note SET ModifyTime = @t",
                new[] { new System.Data.SQLite.SQLiteParameter("@t", DateTime.UtcNow.AddDays(-1)) });
            a.Title = "new title";
            notes.Update(a);

            BackupControler.Sync(copy);
            Assert.Equal("new title", notes.GetAllDataList(copy).Single().Title);
            Assert.Equal("new title", notes.GetEntity(a.ID).Title);
        }

        [Fact]
        public void DeletionLogAppendsPerTypeAndClears()
        {
            TestDb.Fresh();
            LogServer log = new LogServer();
            log.Save("x", LogType.NoteDelete);
            log.Save("y", LogType.NoteDelete);
            log.Save("z", LogType.ReminderDelete);
            // Saves of one type join with a comma in save order, x then y giving "x,y"; a type
            // that was never saved reads as null.
            Assert.Equal("x,y", log.GetEntity(LogType.NoteDelete).Value);
            Assert.Equal("z", log.GetEntity(LogType.ReminderDelete).Value);
            Assert.Null(log.GetEntity(LogType.MemoboardDelete));

            // ClearLog empties the log for every type, not just one.
            log.ClearLog();
            Assert.Null(log.GetEntity(LogType.NoteDelete));
            Assert.Null(log.GetEntity(LogType.ReminderDelete));
        }
    }
}
