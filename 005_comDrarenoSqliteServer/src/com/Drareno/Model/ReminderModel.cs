/*
 * Holds one reminder; its properties mirror the Reminder table's columns by name, with NoteID
 * linking it to a Note row. RepeatType pairs the INTEGER column with an entry of PicklistServer's
 * "Reminder|RepeatType" list, indexes 1 to 4. ReminderList holds these in memory, at most one per
 * NoteID.
 */
using System;

namespace com.Drareno.Model
{
    public class ReminderModel
    {
        public Guid ID { get; set; }
        public Guid NoteID { get; set; }
        public DateTime ReminderTime { get; set; }
        public bool IsRepeat { get; set; }
        public bool IsShowMessage { get; set; }
        public string RepeatTime { get; set; }
        public Picklist RepeatType { get; set; }
        public string Sound { get; set; }
        public bool IsRepeatSound { get; set; }
        public int SoundRepeatTimes { get; set; }
        public string EarlierTime { get; set; }
        public bool IsSnooze { get; set; }
        public DateTime SnoozeReminderTime { get; set; }
        public bool IsPlaySound { get; set; }
        public bool IsTrash { get; set; }
        public bool IsLaunch { get; set; }
        public string Launch { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime ModifyTime { get; set; }
        /// <summary>In memory only: the reminder has been shown.</summary>
        public bool IsShowed { get; set; }
    }
}
