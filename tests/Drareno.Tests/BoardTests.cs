/*
 * Checks note and board queries against a database reset by TestDb.Fresh at the start of each
 * test. InsertNote stores a note through NoteServer and then overwrites its create and modify
 * times with a direct UPDATE, so the sort results are fixed in advance. The tests then check
 * sorts, a board delete and the Reminder special board by comparing the titles or IDs that come
 * back.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using com.Drareno.Model;
using com.Drareno.SqliteServer;
using com.Drareno.Utility;
using Xunit;

namespace Drareno.Tests
{
    /// <summary>
    /// The data rules beneath the memoboard window (Memoboards, NoteManager): its sorts, a board
    /// delete, the special boards it lists.
    /// </summary>
    public class BoardTests
    {
        /// <summary>
        /// CreateTime is January day and ModifyTime is February 4 - day, so a later create day
        /// gives an earlier modify time: day 1 gives Jan 1 and Feb 3, and day 3 gives Jan 3 and Feb
        /// 1. Only days 1 to 3 build valid dates; any other value makes the DateTime constructor
        /// throw.
        /// </summary>
        private static NoteModel InsertNote(Guid board, string title, string color, int day)
        {
            NoteModel note = TestDb.NewNote(board, title, string.Empty, string.Empty);
            note.Color = new NoteColor(color);
            new NoteServer().Insert(note);
            SQLiteParameter[] para = { new SQLiteParameter("@CreateTime", new DateTime(2020, 1, day)),
                                       new SQLiteParameter("@ModifyTime", new DateTime(2020, 2, 4 - day)),
                                       new SQLiteParameter("@Id", note.ID.ToString()) };
            // This runs after Insert so that the fixed times replace whatever Insert stored.
            SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, "UPDATE Note SET CreateTime = @CreateTime, ModifyTime = @ModifyTime WHERE Id = @Id", para);
            return note;
        }

        [Fact]
        public void SortsOrderTheCurrentBoardByCreateTimeModifyTimeAndColor()
        {
            TestDb.Fresh();
            Guid board = GUIDEx.Get();
            InsertNote(board, "second", "#FF000001", 2);
            InsertNote(board, "first", "#FF000003", 1);
            InsertNote(board, "third", "#FF000002", 3);
            InsertNote(GUIDEx.Get(), "other board", "#FF000000", 1);
            // Both this note and the other board's note have day 1 and the lowest colour, so
            // either one would sort first if it were returned.
            NoteModel trashed = InsertNote(board, "trashed", "#FF000000", 1);
            new NoteServer().UpdateIsTrash(true, trashed.ID);

            // As NoteManager.SortBoardNotes asks for the current board.
            NoteServer server = new NoteServer();
            // Create days 1, 2 and 3 belong to first, second and third. Modify times run the other
            // way (Feb 1 is third, Feb 3 is first), and the colours ...01, ...02 and ...03 give
            // second, third, first. The trashed note and the other board's note are absent from
            // all three lists.
            Assert.Equal(new[] { "first", "second", "third" }, server.GMemoboardModelNotes(board, SortType.CreateTime).Select(n => n.Title));
            Assert.Equal(new[] { "third", "second", "first" }, server.GMemoboardModelNotes(board, SortType.ModifyTime).Select(n => n.Title));
            Assert.Equal(new[] { "second", "third", "first" }, server.GMemoboardModelNotes(board, SortType.Color).Select(n => n.Title));
        }

        [Fact]
        public void DeletingABoardTrashesItsNotesAndItsSubBoardsNotes()
        {
            TestDb.Fresh();
            Guid folder = PicklistServer.GetSpecialMemoID(SpecialMemoType.Folder);
            MemoboardModel board = new MemoboardModel(GUIDEx.Get(), folder, "board", new MemoPosition(1, -1, 1, null), false, DateTime.Now, DateTime.Now);
            // The sub board's parent is board, not the folder, so the delete has to reach it
            // through that link.
            MemoboardModel sub = new MemoboardModel(GUIDEx.Get(), board.ID, "sub", new MemoPosition(1, -1, 1, null), false, DateTime.Now, DateTime.Now);
            MemoboardModel kept = new MemoboardModel(GUIDEx.Get(), folder, "kept", new MemoPosition(1, -1, 1, null), false, DateTime.Now, DateTime.Now);
            MemoboardServer memoboardServer = new MemoboardServer();
            memoboardServer.Insert(board);
            memoboardServer.Insert(sub);
            memoboardServer.Insert(kept);
            NoteModel onBoard = InsertNote(board.ID, "on board", "#FF000000", 1);
            NoteModel onSub = InsertNote(sub.ID, "on sub", "#FF000000", 1);
            NoteModel onKept = InsertNote(kept.ID, "on kept", "#FF000000", 1);

            // As Memoboards.DeleteMemoboard does.
            memoboardServer.Delete(memoboardServer.GetEntity(board.ID));

            NoteServer server = new NoteServer();
            // Both sides are ordered because the trash's own order is not what is being checked.
            // Only the notes of the deleted board and of its sub board are expected there.
            Assert.Equal(new[] { onBoard.ID, onSub.ID }.OrderBy(id => id), server.GMemoboardModelNotes(SpecialMemoType.Trash, true).Select(n => n.ID).OrderBy(id => id));
            // Single also proves that kept still holds exactly its one note.
            Assert.Equal(onKept.ID, server.GMemoboardModelNotes(kept.ID).Single().ID);
            // Memoboards lists the rows whose IsDelete is not true.
            Assert.Equal(new[] { "kept" }, memoboardServer.GetAllData().Rows.Cast<DataRow>().Where(dr => !true.Equals(dr["IsDelete"])).Select(dr => dr["Caption"].ToString()));
        }

        [Fact]
        public void ReminderBoardListsNotesWithAReminderOutsideTheTrash()
        {
            TestDb.Fresh();
            Guid board = GUIDEx.Get();
            // Only this note ends with a reminder and outside the trash. Single fails if the
            // trashed note or the note without a reminder is returned as well.
            NoteModel withReminder = InsertNote(board, "with reminder", "#FF000000", 1);
            NoteModel trashedWithReminder = InsertNote(board, "trashed", "#FF000000", 1);
            InsertNote(board, "without", "#FF000000", 1);
            NoteServer server = new NoteServer();
            server.UpdateHasReminder(true, withReminder.ID);
            server.UpdateHasReminder(true, trashedWithReminder.ID);
            server.UpdateIsTrash(true, trashedWithReminder.ID);

            // As NoteManager.LoadSpecialMemoNotes asks for the Reminder board.
            Assert.Equal(withReminder.ID, server.GMemoboardModelNotes(SpecialMemoType.Reminder, true).Single().ID);
        }
    }
}
