using System;
using com.Drareno.Model;
using com.Drareno.SqliteServer;
using com.Drareno.Utility;
using Xunit;

namespace Drareno.Tests
{
    /// <summary>
    /// The data calls the memoboard's Trash menu makes (MemoMenu/Trash.xaml.cs): restore takes
    /// every trashed note out of the trash, empty deletes the trashed notes and only those.
    /// </summary>
    public class MenuTests
    {
        private static NoteModel InsertNote(bool isTrash)
        {
            NoteModel model = new NoteModel();
            model.ID = GUIDEx.Get();
            model.PID = PicklistServer.GetSpecialMemoID(isTrash ? SpecialMemoType.Trash : SpecialMemoType.Desktop);
            model.Position = new Position(10, 10);
            model.Size = new Position(200, 180);
            model.Title = "title";
            model.TitleFormat = new TextboxStyle(string.Empty);
            model.Content = "content";
            model.Rtf = string.Empty;
            model.Style = "None";
            model.Color = new NoteColor("#FFFFFF00");
            model.NoteType = PicklistServer.GPicklistModel(1, "Type", "Type");
            model.Tansparency = PicklistServer.GPicklistModel(1, "Type", "Tansparency");
            model.Tag = new Tag();
            model.IsTrash = isTrash;
            Assert.Equal(1, new NoteServer().Insert(model));
            return model;
        }

        [Fact]
        public void RestoreTakesEveryTrashedNoteOutOfTheTrash()
        {
            TestDb.Fresh();
            NoteModel first = InsertNote(true);
            NoteModel second = InsertNote(true);

            // As Trash.Restore_MouseUp does.
            NoteServer noteServer = new NoteServer();
            foreach (NoteModel model in noteServer.GetTrashNotes())
            {
                noteServer.UpdateIsTrash(false, model.ID);
            }

            Assert.Empty(noteServer.GetTrashNotes());
            Assert.False(noteServer.GetEntity(first.ID).IsTrash);
            Assert.False(noteServer.GetEntity(second.ID).IsTrash);
        }

        [Fact]
        public void EmptyDeletesOnlyTheTrashedNotes()
        {
            TestDb.Fresh();
            NoteModel trashed = InsertNote(true);
            NoteModel kept = InsertNote(false);

            // As Trash.Empty_MouseUp does.
            Assert.Equal(1, new NoteServer().DeleteTrashNotes());

            Assert.Empty(new NoteServer().GetTrashNotes());
            Assert.Null(new NoteServer().GetEntity(trashed.ID));
            Assert.NotNull(new NoteServer().GetEntity(kept.ID));
        }
    }
}
