using System;
using System.Collections.Generic;
using System.Linq;
using com.Drareno.Model;

namespace com.Drareno.SqliteServer
{
    /// <summary>
    /// The picklists and the special memoboard IDs, kept in code.
    /// </summary>
    public static class PicklistServer
    {
        private static readonly Picklist[] noteTypes = {
            new Picklist(1, "Text", "1"),
            new Picklist(2, "Ink", "2") };

        private static readonly Picklist[] transparencies = {
            new Picklist(1, "Tansparency_0.1", "0.1"),
            new Picklist(2, "Tansparency_0.3", "0.3"),
            new Picklist(3, "Tansparency_0.5", "0.5"),
            new Picklist(4, "Tansparency_0.7", "0.7") };

        // 1: every N minutes/hours/...; 2: a day of the month; 3: the nth weekday of the month;
        // 4: days of the week.
        private static readonly Picklist[] repeatTypes = {
            new Picklist(1, "Interval", "1"),
            new Picklist(2, "MonthDay", "2"),
            new Picklist(3, "MonthWeekday", "3"),
            new Picklist(4, "Weekdays", "4") };

        private static readonly Dictionary<string, Picklist[]> picklists = new Dictionary<string, Picklist[]> {
            { "Type|Type", noteTypes },
            { "Type|Tansparency", transparencies },
            { "NoteTransparency|Value", transparencies },
            { "Reminder|RepeatType", repeatTypes } };

        /// <summary>
        /// The entry of the picklist (list, column) with that index; null for an unknown list or
        /// index.
        /// </summary>
        public static Picklist GPicklistModel(int index, string list, string column)
        {
            Picklist[] items;
            if (!picklists.TryGetValue(list + "|" + column, out items))
            {
                return null;
            }
            Picklist item = items.FirstOrDefault(p => p.Index == index);
            return item == null ? null : new Picklist(item.Index, item.Name, item.Value);
        }

        /// <summary>
        /// Fixed IDs 00000000-0000-0000-0000-0000000000NN, NN = (int)type + 1.
        /// </summary>
        public static Guid GetSpecialMemoID(SpecialMemoType type)
        {
            return new Guid(string.Format("00000000-0000-0000-0000-{0:D12}", (int)type + 1));
        }

        public static bool IsSpecialMemoId(Guid id)
        {
            return Enum.GetValues(typeof(SpecialMemoType)).Cast<SpecialMemoType>().Any(t => GetSpecialMemoID(t) == id);
        }

        /// <summary>The text a log type is kept under in Log.Model.</summary>
        public static string GetLogType(LogType type)
        {
            return type.ToString();
        }
    }
}
