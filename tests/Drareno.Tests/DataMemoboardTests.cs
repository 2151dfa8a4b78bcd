using System;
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
            Assert.Equal(child.ID, boards.GetEntityList(board.ID).Single().ID);

            Assert.Equal(1, boards.Delete(read));
            Assert.True(notes.GetEntity(onBoard.ID).IsTrash);
            Assert.True(notes.GetEntity(onChild.ID).IsTrash);
            Assert.Equal(board.ID.ToString(), new LogServer().GetEntity(LogType.MemoboardDelete).Value);
        }
    }
}
