/*
 * Follows one reminder from save through update to delete. At each step it checks that the
 * in-memory ReminderList, the note's HasReminder flag and the deletion log stay in step with the
 * database.
 */
using System;
using System.Linq;
using com.Drareno.Model;
using com.Drareno.SqliteServer;
using Xunit;

namespace Drareno.Tests
{
    public class DataReminderTests
    {
        [Fact]
        public void ReminderIsSavedReadAndDeletedByNoteWithTheListFollowing()
        {
            TestDb.Fresh();
            NoteModel note = TestDb.NewNote(PicklistServer.GetSpecialMemoID(SpecialMemoType.Desktop), "Call", "", "");
            new NoteServer().Insert(note);
            DateTime at = new DateTime(2030, 5, 6, 7, 8, 9);
            ReminderModel reminder = new ReminderModel
            {
                ID = Guid.NewGuid(), NoteID = note.ID, ReminderTime = at, IsRepeat = true, RepeatTime = "5|minutes",
                RepeatType = PicklistServer.GPicklistModel(1, "Reminder", "RepeatType"), Sound = "", EarlierTime = "0",
                SnoozeReminderTime = DateTime.SpecifyKind(at, DateTimeKind.Local), Launch = "",
                // The "send the note to the trash when due" action: such a reminder still fires.
                IsTrash = true
            };
            ReminderServer server = new ReminderServer();
            Assert.Equal(1, server.SaveDatatoDb(reminder));
            // Init loads the list once; the update and delete below change it without another
            // Init.
            ReminderList.Init();

            ReminderModel read = server.GReminderModel(note.ID);
            Assert.Equal(at, read.ReminderTime);
            // DateTime equality compares ticks only, so the Local kind set on the snooze time does
            // not affect this check.
            Assert.Equal(at, read.SnoozeReminderTime);
            Assert.Equal("5|minutes", read.RepeatTime);
            Assert.Equal(1, read.RepeatType.Index);
            Assert.True(new NoteServer().GetEntity(note.ID).HasReminder);
            Assert.Equal(note.ID, ReminderList.List.Single().NoteID);

            reminder.RepeatTime = "1|hours";
            // Saving the same reminder again updates its row rather than adding one, so the list
            // still holds a single entry.
            Assert.Equal(1, server.SaveDatatoDb(reminder));
            Assert.Equal("1|hours", ReminderList.List.Single().RepeatTime);

            Assert.Equal(1, server.Delete(note.ID));
            Assert.Null(server.GReminderModel(note.ID));
            Assert.Empty(ReminderList.List);
            // Deleting by note logs the note's ID, not the reminder's.
            Assert.Equal(note.ID.ToString(), new LogServer().GetEntity(LogType.ReminderDelete).Value);
        }
    }
}
