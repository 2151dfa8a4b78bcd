/*
 * Keeps an in-memory copy of the pending reminders: Init reloads it whole from ReminderServer, and
 * Update and Delete patch one note's entry after a change. Database reads happen before taking the
 * lock, so the lock covers only the changes to the list.
 */
using System;
using System.Collections.Generic;
using com.Drareno.Model;

namespace com.Drareno.SqliteServer
{
    /// <summary>
    /// The pending reminders in memory, one per note. Lock List while using it.
    /// </summary>
    public static class ReminderList
    {
        public static List<ReminderModel> List = new List<ReminderModel>();

        public static void Init()
        {
            List<ReminderModel> all = new ReminderServer().GetAllReminder(string.Empty);
            lock (List)
            {
                List.Clear();
                if (all != null)
                {
                    List.AddRange(all);
                }
            }
        }

        public static void Add(Guid noteId)
        {
            Update(noteId);
        }

        public static void Update(Guid noteId)
        {
            ReminderModel model = new ReminderServer().GReminderModel(noteId);
            lock (List)
            {
                // Removing every entry for the note before adding keeps at most one per note, and
                // a null model from GReminderModel leaves the note with none.
                List.RemoveAll(r => r.NoteID == noteId);
                if (model != null)
                {
                    List.Add(model);
                }
            }
        }

        public static void Delete(Guid noteId)
        {
            lock (List)
            {
                List.RemoveAll(r => r.NoteID == noteId);
            }
        }
    }
}
