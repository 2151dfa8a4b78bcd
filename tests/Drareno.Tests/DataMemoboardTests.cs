/*
 * Covers memo boards: storing and reading a board with its position, finding child boards, and
 * deleting a board tree. Deleting sends the notes on the tree to the trash, logs the deletion and
 * rolls back as a whole when part of it fails. It can also act on a backup file instead of the
 * working database.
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
    public class DataMemoboardTests
    {
        private static MemoboardModel Board(Guid pid, string caption)
        {
            // The position 1, 2, 3 with point (4, 5) is stored as the text "1;2;3;4,5" that is
            // checked below.
            return new MemoboardModel(Guid.NewGuid(), pid, caption, new MemoPosition(1, 2, 3, new Position(4, 5)), false, DateTime.Now, DateTime.Now);
        }

        [Fact]
        public void BoardIsStoredAndDeletedWithItsNotesToTheTrash()
        {
            TestDb.Fresh();
            MemoboardServer boards = new MemoboardServer();
            NoteServer notes = new NoteServer();
            MemoboardModel board = Board(PicklistServer.GetSpecialMemoID(SpecialMemoType.Folder), "Work");
            MemoboardModel child = Board(board.ID, "Meetings");
            Assert.Equal(1, boards.Insert(board));
            boards.Insert(child);
            NoteModel onBoard = TestDb.NewNote(board.ID, "a", "", "");
            NoteModel onChild = TestDb.NewNote(child.ID, "b", "", "");
            notes.Insert(onBoard);
            notes.Insert(onChild);

            MemoboardModel read = boards.GetEntity(board.ID);
            Assert.Equal("Work", read.Caption);
            Assert.Equal("1;2;3;4,5", read.MemoPostion.ToString());
            // GetEntityList lists the boards whose parent is the given ID; here that is only the
            // child.
            Assert.Equal(child.ID, boards.GetEntityList(board.ID).Single().ID);

            // Delete does not remove the notes: the notes on the board and on its child are only
            // flagged as trash.
            Assert.Equal(1, boards.Delete(read));
            Assert.True(notes.GetEntity(onBoard.ID).IsTrash);
            Assert.True(notes.GetEntity(onChild.ID).IsTrash);
            // The log holds the deleted board's ID alone, not the child's.
            Assert.Equal(board.ID.ToString(), new LogServer().GetEntity(LogType.MemoboardDelete).Value);
        }

        /// <summary>Stores the board and a child board holding one note; returns that note.</summary>
        private static NoteModel WithChildNote(MemoboardModel board)
        {
            MemoboardModel child = Board(board.ID, "Meetings");
            new MemoboardServer().Insert(board);
            new MemoboardServer().Insert(child);
            NoteModel onChild = TestDb.NewNote(child.ID, "b", "", "");
            new NoteServer().Insert(onChild);
            return onChild;
        }

        [Fact]
        public void FailedDeleteLeavesTheWholeTreeInPlace()
        {
            TestDb.Fresh();
            MemoboardModel board = Board(PicklistServer.GetSpecialMemoID(SpecialMemoType.Folder), "Work");
            NoteModel onChild = WithChildNote(board);
            new MemoboardServer().Insert(Board(board.ID, "Broken"));
            // A child whose ID is no GUID fails the delete after the first child was handled.
            SQLiteHelper.ExecuteNonQuery("UPDATE sys_Memoboard SET ID = 'bad id' WHERE Caption = 'Broken'");

            // Delete reports 0 and the note on the first child is not in the trash, so the steps
            // already done for that child are undone.
            Assert.Equal(0, new MemoboardServer().Delete(board));
            Assert.False(new NoteServer().GetEntity(onChild.ID).IsTrash);
        }

        [Fact]
        public void DeleteInAnotherFileReachesTheChildrenThere()
        {
            TestDb.Fresh();
            MemoboardModel board = Board(PicklistServer.GetSpecialMemoID(SpecialMemoType.TopLevel), "Work");
            NoteModel onChild = WithChildNote(board);
            string copy = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N") + ".ens");
            BackupControler.ExportAll2DB(true, copy);
            // Resetting leaves the board and its child only in the copy.
            TestDb.Fresh();

            // This overload takes board IDs and a file path, and finds the child boards inside
            // that file.
            new MemoboardServer().Delete(new List<Guid> { board.ID }, copy);
            Assert.True(new NoteServer().GetAllDataList(copy).Single(n => n.ID == onChild.ID).IsTrash);
        }
    }
}
