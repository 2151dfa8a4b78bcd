/*
 * Tests single notes through NoteServer: insert, read, update and trashing. It also covers search
 * by title, content or tag with and without case sensitivity, sorting one board's notes by title,
 * and storing a locked note's rich text encrypted with the user's password.
 */
using System;
using System.Linq;
using com.Drareno.Model;
using com.Drareno.SqliteServer;
using com.Drareno.Utility;
using Xunit;

namespace Drareno.Tests
{
    public class DataNoteTests
    {
        private static readonly Guid Desktop = PicklistServer.GetSpecialMemoID(SpecialMemoType.Desktop);

        [Fact]
        public void NoteIsInsertedReadUpdatedAndMovedToTrash()
        {
            TestDb.Fresh();
            NoteServer server = new NoteServer();
            // TestDb.NewNote takes parent, title, content and tag; the position, color and
            // transparency checked below are values it fills in.
            NoteModel note = TestDb.NewNote(Desktop, "Shopping", "milk", "home");
            Assert.Equal(1, server.Insert(note));

            NoteModel read = server.GetEntity(note.ID);
            Assert.Equal("Shopping", read.Title);
            Assert.Equal("milk", read.Content);
            Assert.Equal("10,20", read.Position.ToString());
            Assert.Equal("#FFFFF59D", read.Color.GetColor());
            Assert.Equal(2, read.Tansparency.Index);

            read.Title = "Groceries";
            Assert.Equal(1, server.Update(read));
            Assert.Equal("Groceries", server.GetEntity(note.ID).Title);
            Assert.Single(server.GMemoboardModelNotes(SpecialMemoType.Desktop, true));

            // Trashing moves the note out of the desktop list and into the trash list, and returns
            // one changed row.
            Assert.Equal(1, server.UpdateIsTrash(true, note.ID));
            Assert.Empty(server.GMemoboardModelNotes(SpecialMemoType.Desktop, true));
            Assert.Equal(note.ID, server.GMemoboardModelNotes(SpecialMemoType.Trash, true).Single().ID);
        }

        [Fact]
        public void SearchFindsByTitleContentAndTag()
        {
            TestDb.Fresh();
            NoteServer server = new NoteServer();
            server.Insert(TestDb.NewNote(Desktop, "Plan", "call Bob", "work"));
            server.Insert(TestDb.NewNote(Desktop, "Recipe", "flour", "home"));

            Assert.Equal("Plan", server.GMemoboardModelNotes(false, SearchType.Title, "pla").Single().Title);
            Assert.Equal("Recipe", server.GMemoboardModelNotes(false, SearchType.Content, "flo").Single().Title);
            Assert.Equal("Plan", server.GMemoboardModelNotes(false, SearchType.Tag, "work").Single().Title);
            // "o" matches both notes: "Plan" through "call Bob" and "work", and "Recipe" through
            // "flour" and "home".
            Assert.Equal(2, server.GMemoboardModelNotes(false, SearchType.TitleOrContentOrTag, "o").Count);
        }

        [Fact]
        public void CaseSensitiveSearchHoldsForTheQuery()
        {
            TestDb.Fresh();
            NoteServer server = new NoteServer();
            server.Insert(TestDb.NewNote(Desktop, "Plan", "call Bob", "work"));

            // With the first argument true, "bob" does not match "call Bob"; with false it does.
            Assert.Empty(server.GMemoboardModelNotes(true, SearchType.Content, "bob"));
            Assert.Single(server.GMemoboardModelNotes(true, SearchType.Content, "Bob"));
            Assert.Single(server.GMemoboardModelNotes(false, SearchType.Content, "bob"));
        }

        [Fact]
        public void BoardSortByTitleKeepsToTheBoard()
        {
            TestDb.Fresh();
            NoteServer server = new NoteServer();
            // A random ID that is never stored as a board: notes only need a parent ID to be
            // grouped.
            Guid board = Guid.NewGuid();
            server.Insert(TestDb.NewNote(board, "b", "", ""));
            server.Insert(TestDb.NewNote(board, "a", "", ""));
            server.Insert(TestDb.NewNote(Desktop, "c", "", ""));

            // Notes come back as a then b even though b was inserted first, and the desktop note c
            // is left out.
            Assert.Equal(new[] { "a", "b" }, server.GMemoboardModelNotes(board, SortType.Title).Select(n => n.Title));
        }

        [Fact]
        public void LockedNoteIsStoredEncryptedAndReadBackPlain()
        {
            TestDb.Fresh();
            new UserServer().SetPassword("s3cret");
            NoteServer server = new NoteServer();
            NoteModel note = TestDb.NewNote(Desktop, "Diary", "", "");
            note.IsLock = true;
            // As Note.cs saves a locked note: the rich text is encrypted with the password.
            note.Rtf = DES.EncryptDES("dear diary", new UserServer().GetDESPassword());
            server.Insert(note);

            // Reads the column straight from SQLite, bypassing NoteServer, to see what is actually
            // stored.
            string stored = SQLiteHelper.ExecuteScalar("SELECT Rtf FROM Note").ToString();
            Assert.NotEqual("dear diary", stored);
            // GetEntity decrypts the rich text of a locked note on the way out.
            Assert.Equal("dear diary", server.GetEntity(note.ID).Rtf);
            // Decrypting with another password does not give back the text.
            Assert.NotEqual("dear diary", DES.DecryptDES(stored, "wrong"));
        }
    }
}
