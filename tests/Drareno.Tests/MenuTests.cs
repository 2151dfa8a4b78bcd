using System;
using System.Linq;
using com.Drareno.Model;
using com.Drareno.SqliteServer;
using Xunit;

namespace Drareno.Tests
{
    /// <summary>
    /// The data calls behind the memoboard's Trash menu (MemoMenu/Trash.xaml.cs, through
    /// Memoboards.RestoreNote and EmptyTrash): restore takes the selected note out of the trash,
    /// empty deletes the trashed notes and only those.
    /// </summary>
    public class MenuTests
    {
        private static NoteModel InsertNote(bool isTrash)
        {
            NoteModel model = TestDb.NewNote(PicklistServer.GetSpecialMemoID(isTrash ? SpecialMemoType.Trash : SpecialMemoType.Desktop), "title", "content", string.Empty);
            model.IsTrash = isTrash;
            Assert.Equal(1, new NoteServer().Insert(model));
            return model;
        }

        [Fact]
        public void RestoreTakesTheSelectedNoteOutOfTheTrash()
        {
            TestDb.Fresh();
            NoteModel selected = InsertNote(true);
            NoteModel other = InsertNote(true);

            // As Memoboards.RestoreNote does for the selected note.
            new NoteServer().UpdateIsTrash(false, selected.ID);

            Assert.False(new NoteServer().GetEntity(selected.ID).IsTrash);
            Assert.Equal(new[] { other.ID }, new NoteServer().GetTrashNotes().Select(n => n.ID));
        }

        [Fact]
        public void EmptyDeletesOnlyTheTrashedNotes()
        {
            TestDb.Fresh();
            NoteModel trashed = InsertNote(true);
            NoteModel kept = InsertNote(false);

            // As Memoboards.EmptyTrash does.
            Assert.Equal(1, new NoteServer().DeleteTrashNotes());

            Assert.Empty(new NoteServer().GetTrashNotes());
            Assert.Null(new NoteServer().GetEntity(trashed.ID));
            Assert.NotNull(new NoteServer().GetEntity(kept.ID));
        }
    }
}
