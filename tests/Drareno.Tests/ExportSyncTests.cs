/*
 * Drives the data calls behind the export, import, print and Google Drive sync windows, in the
 * order those windows make them. NewBoard puts every board directly under the Memo root, which is
 * where the export window's tree reads from. NewLockedNote stores a note the way the note window
 * saves a locked one, so SetPassword must be called first, as each test that uses it does. The
 * Drive test logs in, then uploads, downloads and updates a file through GDriveOp, so it depends
 * on the Drive service being reachable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Com.Drareno.Google.GDrive;
using com.Drareno.Model;
using com.Drareno.SqliteServer;
using com.Drareno.Utility;
using Xunit;

namespace Drareno.Tests
{
    // ExportMemo, ImportMemo, PrintNoteList and GoogleSync are WPF windows; these tests run what
    // they call, in the order they call it, and read the columns and members their code reads.
    public class ExportSyncTests
    {
        /// <summary>
        /// Root board for user boards in these tests; the export window's tree lists the boards
        /// whose parent is this ID.
        /// </summary>
        private static readonly Guid Memo = PicklistServer.GetSpecialMemoID(SpecialMemoType.Memo);

        private static string TempFile(string ext)
        {
            return Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N") + ext);
        }

        private static MemoboardModel NewBoard(string caption)
        {
            MemoboardModel board = new MemoboardModel(Guid.NewGuid(), Memo, caption, new MemoPosition(string.Empty), false, DateTime.Now, DateTime.Now);
            new MemoboardServer().Insert(board);
            return board;
        }

        // As Note.cs saves a locked note: content and rich text encrypted with the password.
        private static NoteModel NewLockedNote(Guid pid, string title, string content, string rtf)
        {
            // Content and Rtf are both encrypted with the key from GetDESPassword, so the password
            // set in the test decides what can decrypt them.
            NoteModel note = TestDb.NewNote(pid, title, DES.EncryptDES(content, new UserServer().GetDESPassword()), "");
            note.Rtf = DES.EncryptDES(rtf, new UserServer().GetDESPassword());
            note.IsLock = true;
            new NoteServer().Insert(note);
            return note;
        }

        [Fact]
        public void ExportReadsTheTickedBoardsAndTakesLockedNotesOnlyWhenAsked()
        {
            TestDb.Fresh();
            new UserServer().SetPassword("pw");
            MemoboardModel a = NewBoard("Work");
            MemoboardModel b = NewBoard("Home");
            MemoboardModel untouched = NewBoard("Other");
            NoteModel onA = TestDb.NewNote(a.ID, "Plan", "open", "");
            onA.Rtf = "rich plan";
            new NoteServer().Insert(onA);
            new NoteServer().Insert(TestDb.NewNote(untouched.ID, "Not ticked", "", ""));
            NoteModel locked = NewLockedNote(b.ID, "Diary", "dear diary", "rich diary");

            // The board tree (bindingdata): the boards under the Memo root, read as the window reads them.
            DataRow[] rows = new MemoboardServer().GetAllData().Select("PID ='" + Memo.ToString() + "'");
            // Builds models from raw columns, so the column names, MemoPostion, Createtime and
            // Updatetime included, must match the table.
            MemoboardModel read = rows.Select(row => new MemoboardModel(new Guid(row["ID"].ToString()),
                new Guid(row["PID"].ToString()), row["Caption"].ToString(), new MemoPosition(row["MemoPostion"].ToString()),
                Convert.ToBoolean(row["IsLock"]), Convert.ToDateTime(row["Createtime"]), Convert.ToDateTime(row["Updatetime"])))
                .Single(m => m.ID == a.ID);
            Assert.Equal(3, rows.Length);
            Assert.Equal("Work", read.Caption);
            List<Guid> ticked = new List<Guid> { a.ID, b.ID };

            // Save2DB without and with the protect box.
            string without = TempFile(".sondb");
            // Without the protect flag the locked note is left out, and the note on the unticked
            // board is not taken either.
            BackupControler.Export2DB(ticked, false, without);
            Assert.Equal(new[] { onA.ID }, new NoteServer().GetAllDataList(without).Select(n => n.ID));
            string with = TempFile(".sondb");
            BackupControler.Export2DB(ticked, true, with);
            // Only the ticked boards are copied, not "Other"; the IDs are sorted so the order does
            // not matter.
            Assert.Equal(new[] { a.ID, b.ID }.OrderBy(g => g), new MemoboardServer().GetAllEntity(with).Select(m => m.ID).OrderBy(g => g));
            Assert.Equal(2, new NoteServer().GetAllDataList(with).Count);

            // Save2Txt, Save2Excl and Save2Ink: the detail rows, the board name and the rich body.
            NoteServer server = new NoteServer();
            // The detail table follows the same flag: false gives only the plain note's row.
            Assert.Single(server.GMemoboardModelNotesDetail(ticked, false).Rows);
            DataRow row2 = server.GMemoboardModelNotesDetail(ticked, true).Rows.Cast<DataRow>().Single(r => new Guid(r["Id"].ToString()) == locked.ID);
            Assert.Equal("Diary", row2["Title"].ToString());
            // Content comes back decrypted in the detail rows.
            Assert.Equal("dear diary", row2["Content"].ToString());
            // Both time columns hold DateTime values, not text.
            Assert.IsType<DateTime>(row2["ModifyTime"]);
            Assert.IsType<DateTime>(row2["CreateTime"]);
            // The PId column resolves to the board name; ?. turns a missing board into null and a
            // failed match rather than an exception.
            Assert.Equal("Home", new MemoboardServer().GetEntity(new Guid(row2["PId"].ToString()))?.Caption);
            Assert.Equal("rich diary", server.GetEntity(new Guid(row2["Id"].ToString())).Rtf);
            Assert.NotEqual(PicklistServer.GetSpecialMemoID(SpecialMemoType.Daily), new Guid(row2["PId"].ToString()));
        }

        [Fact]
        public void ImportBringsBackRemindersAndKeepsLockedNotesLocked()
        {
            TestDb.Fresh();
            new UserServer().SetPassword("pw");
            MemoboardModel board = NewBoard("Work");
            NoteModel note = TestDb.NewNote(board.ID, "Call", "", "");
            new NoteServer().Insert(note);
            DateTime at = new DateTime(2030, 1, 2, 3, 4, 5);
            // A one-time reminder: IsRepeat is left unset and RepeatTime is empty.
            new ReminderServer().SaveDatatoDb(new ReminderModel
            {
                ID = Guid.NewGuid(), NoteID = note.ID, ReminderTime = at, RepeatTime = "",
                RepeatType = PicklistServer.GPicklistModel(1, "Reminder", "RepeatType"), Sound = "", EarlierTime = "0",
                SnoozeReminderTime = at, Launch = ""
            });
            NoteModel locked = NewLockedNote(board.ID, "Diary", "dear diary", "rich diary");
            string file = TempFile(".sondb");
            BackupControler.Export2DB(new List<Guid> { board.ID }, true, file);

            // ImportMemo on another machine with the same password.
            TestDb.Fresh();
            new UserServer().SetPassword("pw");
            BackupControler.Import2DB(file);
            // The reminder list is reloaded from the imported rows before it is checked.
            ReminderList.Init();

            Assert.Equal(at, ReminderList.List.Single(r => r.NoteID == note.ID).ReminderTime);
            Assert.Equal("dear diary", new NoteServer().GetEntity(locked.ID).Content);
            Assert.Equal("rich diary", new NoteServer().GetEntity(locked.ID).Rtf);
            // Content read raw is still encrypted: the import kept the note locked, while
            // GetEntity above decrypted it.
            Assert.NotEqual("dear diary", SQLiteHelper.ExecuteScalar("SELECT Content FROM Note WHERE Id = '" + locked.ID + "'").ToString());
        }

        [Fact]
        public void PrintReadsTheChosenNotesById()
        {
            TestDb.Fresh();
            new UserServer().SetPassword("pw");
            MemoboardModel board = NewBoard("Work");
            NoteModel plain = TestDb.NewNote(board.ID, "Plan", "", "");
            // The plain note and the locked note carry the same Rtf string, so both printed bodies
            // can be compared to one value.
            plain.Rtf = "cmljaA==";
            new NoteServer().Insert(plain);
            NoteModel locked = NewLockedNote(board.ID, "Diary", "dear diary", "cmljaA==");
            new NoteServer().Insert(TestDb.NewNote(NewBoard("Other").ID, "Elsewhere", "", ""));

            // "Print notes" in the Tools menu: the current board's note IDs, batch mode.
            List<Guid> noteIds = new NoteServer().GMemoboardModelNotes(board.ID).Select(n => n.ID).ToList();
            List<NoteModel> printed = new NoteServer().GetEntityList(noteIds);
            Assert.Equal(new[] { "Diary", "Plan" }, printed.Select(n => n.Title).OrderBy(t => t));
            // The locked note's Rtf reads back equal to the plain one, so GetEntityList decrypts
            // it too.
            Assert.All(printed, n => Assert.Equal("cmljaA==", n.Rtf));
            // Both notes report NoteType index 1, the type TestDb.NewNote leaves in place.
            Assert.All(printed, n => Assert.Equal(1, n.NoteType.Index));
            // "Print this note": NoteId alone.
            Assert.Equal("cmljaA==", new NoteServer().GetEntity(locked.ID).Rtf);
        }
        [Fact]
        public void SyncWithDriveBringsBothSidesChangesTogether()
        {
            TestDb.Fresh();
            Guid desktop = PicklistServer.GetSpecialMemoID(SpecialMemoType.Desktop);
            NoteModel first = TestDb.NewNote(desktop, "First", "", "");
            new NoteServer().Insert(first);

            // First sync: no backup on Drive, so everything is exported and uploaded.
            GDriveOp.LoginDrive("sync@example.com", false);
            // The protect flag is false here, so a locked note would not reach the backup.
            BackupControler.ExportAll2DB(false, AppFilePath.GetTempDbFile());
            // The ID of the uploaded file is the handle that every later download and update uses.
            string fileId = GDriveOp.insertFile(GDriveOp.DriveService, AppFilePath.tempDBName, string.Empty, string.Empty, AppFilePath.sqliteMime, AppFilePath.GetTempDbFile()).Id;
            // The log is cleared once the backup holds everything, so the next Sync starts with no
            // deletions to apply.
            new LogServer().ClearLog();

            // Another machine adds a note to the backup; this one adds a note locally.
            string other = TempFile(".ens");
            Download(fileId, other);
            NoteModel remote = TestDb.NewNote(desktop, "From elsewhere", "", "");
            // This Insert overload writes into the downloaded file, not into the working database.
            new NoteServer().Insert(other, remote);
            // Uploads the changed file as a new version of the same Drive file.
            GDriveOp.updateFile(GDriveOp.DriveService, fileId, AppFilePath.tempDBName, string.Empty, AppFilePath.sqliteMime, other, true);
            NoteModel local = TestDb.NewNote(desktop, "Here", "", "");
            new NoteServer().Insert(local);

            // Second sync: the backup is found, downloaded, merged and uploaded as a new revision.
            File.Delete(AppFilePath.GetTempDbFile());
            Download(fileId, AppFilePath.GetTempDbFile());
            // Merges both ways: the working database gains the remote note and the file gains the
            // local one.
            BackupControler.Sync(AppFilePath.GetTempDbFile());
            GDriveOp.updateFile(GDriveOp.DriveService, fileId, AppFilePath.tempDBName, string.Empty, AppFilePath.sqliteMime, AppFilePath.GetTempDbFile(), true);

            // Sorted so that both comparisons ignore the order the rows are read in.
            Guid[] all = new[] { first.ID, remote.ID, local.ID }.OrderBy(g => g).ToArray();
            Assert.Equal(all, new NoteServer().GetAllDataList(string.Empty).Select(n => n.ID).OrderBy(g => g));
            string back = TempFile(".ens");
            Download(fileId, back);
            Assert.Equal(all, new NoteServer().GetAllDataList(back).Select(n => n.ID).OrderBy(g => g));
        }

        // As GoogleSync finds the backup by its title among the Drive files and writes it to a file.
        private static void Download(string fileId, string path)
        {
            // Single throws unless exactly one listed file has that ID.
            Google.Apis.Drive.v2.Data.File file = GDriveOp.RetrieveAllFiles(GDriveOp.DriveService).Single(f => f.Id == fileId);
            Assert.Equal(AppFilePath.tempDBName, file.Title);
            // FileMode.Create replaces any file already at the path, so the download is a full
            // copy.
            using (Stream fs = GDriveOp.DownloadFile(GDriveOp.DriveService.Authenticator, file))
            using (FileStream wfs = new FileStream(path, FileMode.Create))
            {
                fs.CopyTo(wfs);
            }
        }
    }
}
