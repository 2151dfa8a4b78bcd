/*
 * Checks DesktopNotesManager's reminder rules by comparing them with expectations computed
 * independently from the current minute. Each case builds a repeating ReminderModel from a
 * RepeatType code and a RepeatTime string. The interval cases state their offsets directly. The
 * calendar cases let FirstDayAt9 search day by day, so the expected dates never restate the month
 * or weekday arithmetic under test. All expectations hang on Now(), which keeps the test and the
 * code under test inside one clock minute.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading;
using com.Drareno.Model;
using com.Drareno.Resource;
using com.Drareno.SqliteServer;
using Xunit;

namespace Drareno.Tests
{
    /// <summary>
    /// The reminder rules in Drareno.cs: DesktopNotesManager.ComputeNextReminder (a repeating
    /// reminder's next time), FormatReminderTime (the text of a note's reminder mark) and the
    /// scheduler's due rule, all on DateKeyComparer's keys. The manager is had without its
    /// constructor, which reads the screen's work area.
    /// </summary>
    public class ReminderRuleTests
    {
        /// <summary>
        /// All fields stay at their defaults, so these tests pass only while the methods they call
        /// need nothing the constructor sets.
        /// </summary>
        private static readonly DesktopNotesManager manager = (DesktopNotesManager)RuntimeHelpers.GetUninitializedObject(typeof(DesktopNotesManager));

        /// <summary>
        /// Now cut to the minute, taken early in a minute so the code's own DateTime.Now falls in
        /// the same one.
        /// </summary>
        private static DateTime Now()
        {
            // In the last five seconds of a minute, sleeping six seconds moves into the next
            // minute. For example, 12:03:57 becomes 12:04:03, leaving most of a minute for the
            // code's own clock reading.
            if (DateTime.Now.Second >= 55)
            {
                Thread.Sleep(6000);
            }
            DateTime now = DateTime.Now;
            // Seconds and milliseconds are dropped, so expectations land exactly on minute marks.
            return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
        }

        private static ReminderModel Reminder(int repeatType, string repeatTime, DateTime time)
        {
            // Both times start equal, so an unsnoozed reminder's snooze time adds nothing.
            // EarlierTime "0" means no lead time, and the RepeatType code follows the test's case:
            // 1 for intervals, 2 for a day of the month, 3 for the nth weekday, 4 for a weekday
            // list.
            return new ReminderModel
            {
                ReminderTime = time, SnoozeReminderTime = time, IsRepeat = true, EarlierTime = "0",
                RepeatType = PicklistServer.GPicklistModel(repeatType, "Reminder", "RepeatType"), RepeatTime = repeatTime
            };
        }

        /// <summary>The first day at 09:00 later than after that matches, found day by day.</summary>
        private static DateTime FirstDayAt9(DateTime after, Func<DateTime, bool> match)
        {
            DateTime day = after.Date.AddHours(9);
            // The search has no upper bound, so a match that never holds loops forever. For
            // example, if after is 10:00 on the 15th and the match is Day == 15, the 09:00 start
            // is not later, so the search runs on to the next month's 15th.
            while (day <= after || !match(day))
            {
                day = day.AddDays(1);
            }
            return day;
        }

        [Theory]
        [InlineData("5|minutes", -7, 3)]
        [InlineData("2|hours", -270, 90)]
        [InlineData("1|days", -3 * 1440 + 30, 30)]
        [InlineData("1|weeks", -14 * 1440 + 30, 30)]
        public void IntervalGivesTheFirstStepAfterNow(string repeatTime, int startMinutes, int nextMinutes)
        {
            DateTime now = Now();
            // Steps are counted from the start time. For "2|hours" from -270 they run -150, -30
            // and then +90, the first after now. For "5|minutes" from -7 they run -2 and then +3.
            Assert.Equal(now.AddMinutes(nextMinutes), manager.ComputeNextReminder(Reminder(1, repeatTime, now.AddMinutes(startMinutes))));
        }

        [Fact]
        public void MonthsAndYearsKeepTheDayAndTime()
        {
            DateTime now = Now();
            Assert.Equal(FirstDayAt9(now, d => d.Day == 15),
                manager.ComputeNextReminder(Reminder(1, "1|months", new DateTime(now.Year, now.Month, 15, 9, 0, 0).AddMonths(-3))));
            Assert.Equal(FirstDayAt9(now, d => d.Day == 15 && d.Month == 6),
                manager.ComputeNextReminder(Reminder(1, "1|years", new DateTime(now.Year - 3, 6, 15, 9, 0, 0))));
        }

        [Fact]
        public void SnoozedReminderRepeatsAfterTheSnoozeTime()
        {
            DateTime now = Now();
            ReminderModel re = Reminder(1, "1|hours", now.AddMinutes(-90));
            re.IsSnooze = true;
            re.SnoozeReminderTime = now.AddMinutes(45);
            // The hourly steps from -90 are -30, +30 and +90, and the first one after the +45
            // snooze time is +90.
            Assert.Equal(now.AddMinutes(90), manager.ComputeNextReminder(re));
        }

        [Theory]
        [InlineData(15)]
        [InlineData(31)]
        public void DayOfMonthSkipsMonthsWithoutThatDay(int day)
        {
            DateTime now = Now();
            // For day 31, FirstDayAt9 never matches in shorter months, so they are skipped. The
            // start is January of the year before.
            Assert.Equal(FirstDayAt9(now, d => d.Day == day),
                manager.ComputeNextReminder(Reminder(2, day.ToString(), new DateTime(now.Year - 1, 1, day, 9, 0, 0))));
        }

        [Fact]
        public void NthWeekdayGivesTheNextOneAfterNowAndAfterTheReminder()
        {
            DateTime now = Now();
            // "1|2": weekday 1 (Monday), the second of its month.
            Func<DateTime, bool> secondMonday = d => d.DayOfWeek == DayOfWeek.Monday && (d.Day - 1) / 7 == 1;
            DateTime next = FirstDayAt9(now, secondMonday);
            Assert.Equal(next, manager.ComputeNextReminder(Reminder(3, "1|2", now.Date.AddMonths(-2).AddHours(9))));
            // A reminder still ahead (one shown minutes early) moves on to the following one.
            Assert.Equal(FirstDayAt9(next, secondMonday), manager.ComputeNextReminder(Reminder(3, "1|2", next)));
        }

        [Fact]
        public void WeekdayListGivesTheNextListedDay()
        {
            DateTime now = Now();
            // "1|5" is matched here against Monday or Friday, from a start eight days back.
            Assert.Equal(FirstDayAt9(now, d => d.DayOfWeek == DayOfWeek.Monday || d.DayOfWeek == DayOfWeek.Friday),
                manager.ComputeNextReminder(Reminder(4, "1|5", now.Date.AddDays(-8).AddHours(9))));
        }

        [Fact]
        public void FormatReminderTimeNamesHowFarOffTheReminderIs()
        {
            // libLan.Instance() also builds a WPF font, so the resources are set as its constructor
            // sets them.
            typeof(libLan).GetField("Res", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, new ResourceManager("com.Drareno.Resource.Notes", typeof(libLan).Assembly));
            // CultureName picks the culture that I18N looks texts up in, so the expected and
            // actual strings use the same texts.
            libLan.CultureName = "en-US";
            DateTime now = Now();
            DateTime tomorrow = now.AddDays(1);
            DateTime later = now.AddDays(3);
            // A time already past gives the "next program start" text.
            Assert.Equal(libLan.I18N("next program start"), manager.FormatReminderTime(now.AddMinutes(-5)));
            Assert.Equal(string.Format(libLan.I18N("next reminder day"), later.ToLongDateString(), later.ToShortTimeString()), manager.FormatReminderTime(later));
            Assert.Equal(string.Format(libLan.I18N("next reminder hour"), tomorrow.ToShortTimeString()), manager.FormatReminderTime(tomorrow));
            // One hour ahead can cross midnight, where the "today" text would not apply, so the
            // check is skipped then.
            if (now.AddHours(1).Date == now.Date)
            {
                Assert.Equal(string.Format(libLan.I18N("today reminder hour"), now.AddHours(1).ToShortTimeString()), manager.FormatReminderTime(now.AddHours(1)));
            }
            Assert.Equal(string.Format(libLan.I18N("next reminder minute"), 10), manager.FormatReminderTime(now.AddMinutes(10)));
            // The current minute, with seconds cut, still counts as one minute away.
            Assert.Equal(libLan.I18N("next reminder in 1 minutes"), manager.FormatReminderTime(now));
        }

        [Theory]
        [InlineData(-60, true)]
        [InlineData(0, true)]
        [InlineData(1, false)]
        [InlineData(1440 - 60, false)]
        public void ReminderIsDueOnceItsMinuteHasCome(int offsetMinutes, bool due)
        {
            // The added 30 seconds put the reminder mid-minute. Offset 0 being due shows that the
            // comparison works on whole minutes, and 1380 minutes ahead must not be due.
            DateTime reminderTime = Now().AddSeconds(30).AddMinutes(offsetMinutes);
            // As ReminderScheduler.ShowMessage decides it, EarlierTime "0" added.
            Assert.Equal(due, DateKeyComparer.CompareTimeKeys(reminderTime.AddMinutes(Convert.ToDouble("0")), DateTime.Now) <= 0);
        }
    }
}
