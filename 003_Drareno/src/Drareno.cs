/*
 * Keeps the desktop sticky notes, works out where new notes go and what time a repeating reminder
 * fires next, fires due reminders, and binds global hotkeys to note actions. DesktopNotesManager
 * is a lazily created singleton that holds the open Note windows, a cascade position, a shake
 * animation timer and the reminder date arithmetic. ReminderScheduler polls ReminderList.List
 * every half minute and, for due entries, calls DesktopNotesManager.FindNote and
 * ComputeNextReminder. HotkeyManager registers up to six hotkeys on
 * Application.Current.MainWindow, so that window must exist before its first GetInstance call. The
 * remaining classes build note menus, gradient brushes and one static slot per type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Data;
using System.Windows.Media;
using System.Xml.XPath;
using System.Windows.Media.Effects;
using System.Windows.Input;
using System.Diagnostics;
using System.Security.Principal;
using Forms = System.Windows.Forms;
using System.Windows.Threading;
using System.Xml.Linq;


using H.NotifyIcon;

using com.Drareno.Utility;
using com.Drareno.Model;
using com.Drareno.SqliteServer;
using com.Drareno.Resource;
using com.Drareno.Notes.MemoMenu;
using com.Drareno.Notes;
using com.Drareno.Notes.Reminder;

/// <summary>
/// 管理桌面便条纸，包括位置、显示、抖动和提醒设置窗口。
/// </summary>
public sealed class DesktopNotesManager
{
    private static DesktopNotesManager instance;
    /// <summary>
    /// Counts NextNotePosition calls; every fifth call starts a new cascade instead of shifting the
    /// last one.
    /// </summary>
    private int count;
    /// <summary>
    /// Cascade cursor; NextNotePosition changes it in place and returns it.
    /// </summary>
    private Position FreePosition;
    private List<Note> Notes;
    /// <summary>
    /// Shake state: the shaking note, its rest position, the offset in pixels and which side the
    /// next tick moves to.
    /// </summary>
    private Note Memo;
    private double MemoTop;
    private double MemoLeft;
    private int ShakeType;
    private double ShakeLength;
    /// <summary>
    /// Tick counter for the current shake; timer_Tick resets it when the shake ends.
    /// </summary>
    private int ShakeIndex;

    /// <summary>
    /// Shake timer; it ticks every 10 ms while running and is started by ShakeNote and stopped by
    /// timer_Tick.
    /// </summary>
    DispatcherTimer timer = new DispatcherTimer();
    /// <summary>
    /// 1-based row of cascades; row n starts at y = (n - 1) * 180 + n * 50.
    /// </summary>
    private int stackRow = 1;

    /// <summary>
    /// The first cascade starts 265 pixels left of the work area's right edge and 50 from the top,
    /// so a 1920-wide work area gives (1655, 50).
    /// </summary>
    private DesktopNotesManager()
    {
        Notes = new List<Note>();
        double x = SystemParameters.WorkArea.Width - 215 - 50;
        double y = 50;
        FreePosition = new Position(x, y);

        timer.Interval = TimeSpan.FromMilliseconds(10);
        timer.Tick += new EventHandler(timer_Tick);
    }

    /// <summary>
    /// Created on first use, which also creates the shake timer and the start position.
    /// </summary>
    public static DesktopNotesManager GetInstance()
    {
        if (instance == null)
        {
            instance = new DesktopNotesManager();
        }
        return instance;
    }

    public void AddNote(Note note)
    {
        Notes.Add(note);
    }

    public void RemoveNote(Note note)
    {
        Notes.Remove(note);
    }

    /// <summary>
    /// Sends the current flag to every loaded note, then flips it, so the first call passes true
    /// and the next passes false; unloaded notes are skipped and keep their footer state.
    /// </summary>
    public void ToggleNoteFooters()
    {
        for (int i = 0; i < Notes.Count; i++)
        {
            if (Notes[i].IsLoaded)
            {
                Note n = Notes[i];
                n.ShowHideFooter(showFooters);
            }
        }
        showFooters = !showFooters;
    }
    bool showFooters = true;

    /// <summary>
    /// Only loaded notes change. Showing also clears NoteInfo.IsHidden and sets onSpecial; hiding
    /// only sets Visibility and leaves NoteInfo.IsHidden as it was.
    /// </summary>
    public void SetNotesVisible(bool show)
    {
        for (int i = 0; i < Notes.Count; i++)
        {
            if (Notes[i].IsLoaded)
            {
                Note n = Notes[i];

                if (show)
                {
                    n.Visibility = System.Windows.Visibility.Visible;
                    n.NoteInfo.IsHidden = false;
                    n.onSpecial = true;
                }
                else
                    n.Visibility = System.Windows.Visibility.Hidden;
            }
        }
    }
   


    /// <summary>
    /// Brings every loaded note window forward, one after another in list order.
    /// </summary>
    public void ActivateNotes()
    {
        for (int i = 0; i < Notes.Count; i++)
        {
            if (Notes[i].IsLoaded)
            {
                Note n = Notes[i];
                n.Activate();
            }
        }
    }

    /// <summary>
    /// Returns the first loaded note with this ID, or null when none matches or the list is empty;
    /// unloaded notes are never returned even if their ID matches.
    /// </summary>
    public Note FindNote(Guid ID)
    {
        if (Notes.Count > 0)
        {
            for (int i = 0; i < Notes.Count; i++)
            {
                if (Notes[i].IsLoaded)
                {
                    if (Notes[i].NoteInfo.ID == ID)
                    {
                        return Notes[i];
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Records the note's position before starting the timer, since each tick places the note
    /// relative to MemoTop and MemoLeft.
    /// </summary>
    public void ShakeNote(Note note)
    {
        Memo = note;
        Memo.Activate();
        MemoTop = Memo.Top;
        MemoLeft = Memo.Left;
        ShakeLength = 2;
        timer.Start();
    }

    /// <summary>
    /// While ShakeIndex is below 20, each tick puts the note 2 pixels down-right or up-left of its
    /// rest position, alternating by ShakeType; after that the rest position is restored and the
    /// timer stops.
    /// </summary>
    private void timer_Tick(object sender, EventArgs e)
    {
        if (ShakeIndex < 20)
        {
            switch (ShakeType)
            {
                case 0:
                    Memo.Top = MemoTop + ShakeLength;
                    Memo.Left = MemoLeft + ShakeLength;
                    ShakeType = 1;
                    break;

                case 1:
                    Memo.Top = MemoTop - ShakeLength;
                    Memo.Left = MemoLeft - ShakeLength;
                    ShakeType = 0;
                    break;
            }
        }
        else
        {
            // Puts the note back exactly where ShakeNote found it, so no offset remains.
            Memo.Top = MemoTop;
            Memo.Left = MemoLeft;
            ShakeIndex = 0;
            timer.Stop();
        }
        // Runs on every tick, including the stopping one, so the counter after a stop is 1, not 0.
        ShakeIndex++;
    }

    /// <summary>
    /// Each call moves the cursor 17 left and 17 down; every fifth call instead starts a new
    /// cascade. With a 1920 by 1040 work area: calls 1 to 4 give (1638,67) to (1587,118); call 5
    /// sees X 1587 above 960 and moves to (1322, 50).
    /// </summary>
    public Position NextNotePosition()
    {
        count++;
        if (count % 5 == 0)
        {
            // A cursor lower than 180 above the work area bottom wraps back to the first cascade
            // position.
            if (FreePosition.Y > SystemParameters.WorkArea.Height - 180)
            {
                FreePosition.X = SystemParameters.WorkArea.Width - 215 - 50;
                FreePosition.Y = 50;
            }
            else if (FreePosition.X > SystemParameters.WorkArea.Width / 2)
            {
                // Still right of the middle: the new cascade starts 265 left of the current X, at
                // the top of the current row.
                FreePosition.X = FreePosition.X - 215 - 50;
                // Row top is (stackRow - 1) * 180 + stackRow * 50. Row 1 gives 50, row 2 gives 280,
                // row 3 gives 510.
                FreePosition.Y = (stackRow-1) * 180 + stackRow * 50;
            }
            else
            {
                // Left of the middle: goes down one row and back to the right edge, so row 2
                // starts at y 280.
                stackRow++;
                FreePosition.X = SystemParameters.WorkArea.Width - 215 - 50;
                FreePosition.Y = (stackRow - 1) * 180 + stackRow * 50;
            }
        }
        else
        {
            // Between cascade starts the cursor keeps moving; nothing here keeps it inside the
            // work area.
            FreePosition.X = FreePosition.X - 17;
            FreePosition.Y = FreePosition.Y + 17;
        }

        return FreePosition;
    }

    /// <summary>
    /// Chooses the text by how far off the reminder is. For example, at 23:30 a reminder at 00:10
    /// the next day has day 1 but under an hour left, so it drops to the minute branch and shows
    /// 40.
    /// </summary>
    public string FormatReminderTime(DateTime time)
    {
        string text = string.Empty;
        // Difference of the minute keys, so seconds on either side do not change the result.
        TimeSpan span = DateKeyComparer.ToTimeKey(time) - DateKeyComparer.ToTimeKey(DateTime.Now);
        // Whole calendar days between the two dates, not 24-hour spans, so 23:50 to 00:10 counts
        // as 1.
        int day = (time.Date - DateTime.Now.Date).Days;
        // A reminder already past is shown as firing at the next program start.
        if (span.TotalMinutes < 0)
        {
            text = libLan.I18N("next program start");
        }
        else
        {
            if (day >= 2)
            {
                text = string.Format(libLan.I18N("next reminder day"), time.ToLongDateString(), time.ToShortTimeString());
            }
            else if (day == 1 && span.TotalHours >= 1)
            {
                // Tomorrow and at least an hour away: shows only the time of day.
                text = string.Format(libLan.I18N("next reminder hour"), time.ToShortTimeString());
            }
            else if (day == 0 && span.Hours >= 1)
            {
                // Today with at least one hour left; span.Hours is whole hours here because the
                // span is under a day.
                text = string.Format(libLan.I18N("today reminder hour"), time.ToShortTimeString());
            }
            else if (span.TotalHours < 1 && span.TotalMinutes >= 1)
            {
                // Both times are cut to the minute, so 12:15 seen at 12:00:30 shows 15.
                text = string.Format(libLan.I18N("next reminder minute"), span.Minutes);
            }
            else if (span.TotalMinutes < 1)
            {
                // Under one minute left, including zero, shows a fixed one-minute text.
                text = libLan.I18N("next reminder in 1 minutes");
            }
            

        }
        return text;
    }

    /// <summary>
    /// 根据提醒的重复设置计算下一次提醒时间
    /// </summary>
    public DateTime ComputeNextReminder(ReminderModel rem)
    {
        // reminderTime walks forward from the stored reminder time; nextReminderTime starts at the
        // snooze time when snoozing, else the reminder time, and each repeat type must land
        // strictly after it. Repeat types other than 1 to 4 return that start time cut to the
        // minute.
        DateTime reminderTime = rem.ReminderTime;
        DateTime nextReminderTime;
        if (rem.IsSnooze )
        {
            nextReminderTime = rem.SnoozeReminderTime;
        }
        else
        {
            nextReminderTime = rem.ReminderTime;
        }

        // Repeat types: 1 is "count|unit", 2 is a day of the month, 3 is "weekday|n" for the nth
        // weekday, 4 is a '|' list of DayOfWeek numbers.
        switch (rem.RepeatType.Index)
        {
            case 1:
                
                // A non-numeric count makes Convert.ToInt32 throw out of this method.
                string[] s = rem.RepeatTime.Split('|');
                if (s.Length == 2)
                {
                    int interval = Convert.ToInt32(s[0]);
                    // Steps until the time is not before now and is after the start. Example:
                    // 09:00 with "2|hours" at 12:30 goes 11:00, 13:00 and returns 13:00; snoozed
                    // to 13:10 it goes on to 15:00.
                    while (DateKeyComparer.CompareTimeKeys(DateTime.Now,reminderTime)>0 || DateKeyComparer.CompareTimeKeys(reminderTime, nextReminderTime) <= 0)
                    {
                        if (s[1].Equals("minutes"))
                        {
                            reminderTime = reminderTime.AddMinutes(interval);
                        }
                        else if (s[1].Equals("hours"))
                        {
                            reminderTime = reminderTime.AddHours(interval);
                        }
                        else if (s[1].Equals("days"))
                        {
                            reminderTime = reminderTime.AddDays(interval);
                        }
                        else if (s[1].Equals("weeks"))
                        {
                            reminderTime = reminderTime.AddDays(interval * 7);
                        }
                        else if (s[1].Equals("months"))
                        {
                            reminderTime = reminderTime.AddMonths(interval);
                        }
                        else if (s[1].Equals("years"))
                        {
                            reminderTime = reminderTime.AddYears(interval);
                        }
                    }
                    nextReminderTime = reminderTime;
                }

                break;

            case 2:
                // RepeatTime holds the day of the month as a number.
                nextReminderTime = this.NextMonth(reminderTime, nextReminderTime, Convert.ToInt32(rem.RepeatTime));
                break;

            case 3:
                // The first part is the DayOfWeek number and the second the occurrence, so they
                // are passed swapped into NextNthWeekday.
                string[] st = rem.RepeatTime.Split('|');
                if (st.Length == 2)
                {
                    nextReminderTime = this.NextNthWeekday(reminderTime, nextReminderTime, Convert.ToInt32(st[1]), Convert.ToInt32(st[0]));
                }
                break;
            case 4:
                string[] stt = rem.RepeatTime.Split('|');
                if (stt.Length >= 1)
                {
                    // The search starts one day after the stored reminder time and keeps its time
                    // of day. With "1|3" (Monday, Wednesday), 09:00 Monday and now 10:00 Monday,
                    // Tuesday is skipped and Wednesday 09:00 is returned.
                    DateTime _next = reminderTime.AddDays(1);
                    int weekday = (int)_next.DayOfWeek;
                    bool flag = false;
                    while (!flag)
                    {
                        foreach (string listedDay in stt)
                        {
                            // A day counts only if it is listed and strictly after both now and
                            // the start time, compared by minute keys.
                            if (listedDay.Equals(weekday.ToString()) && DateKeyComparer.CompareTimeKeys(_next, DateTime.Now) > 0 && DateKeyComparer.CompareTimeKeys(_next, nextReminderTime) > 0)
                            {
                                flag = true;
                                break;
                            }
                        }
                        if (!flag)
                        {
                            _next = _next.AddDays(1);
                            weekday = (int)_next.DayOfWeek;
                        }
                    }
                    nextReminderTime = _next;
                }
                break;
        }

        // Every path returns a value cut to the minute.
        return DateKeyComparer.ToTimeKey(nextReminderTime);
    }
    /// <summary>
    /// Moves at least one month past cur to the next month that has day _day, keeping cur's hour
    /// and minute. A month without that day makes the DateTime constructor throw, so for _day 31 a
    /// following 30-day month is skipped.
    /// </summary>
    private DateTime NextMonth(DateTime cur, DateTime next, int _day)
    {
        int _m = cur.Month;
        int _y = cur.Year;
        int _d = cur.Day;
        int _h = cur.Hour;
        int _mm = cur.Minute;
        bool flag = false;
        while (!flag)
        {
            flag = true;
            if (_m == 12)
            {
                _m = 1;
                _y++;
            }
            else
            {
                _m++;
            }
            try
            {
                // Built only to test whether the date exists; the value is not used.
                DateTime tte = new DateTime(_y, _m, _day);
            }
            catch (Exception ex)
            {
                flag = false;
            }
        }
        DateTime reTime = new DateTime(_y, _m, _day, _h, _mm, 0);
        // Still not after now or not after next: recurses from the found month, so the result is
        // the first fitting month after both.
        if (DateKeyComparer.CompareTimeKeys(DateTime.Now, reTime) > 0 || DateKeyComparer.CompareTimeKeys(next, reTime) >= 0)
        {
            reTime = NextMonth(reTime, next, _day);
        }
        return reTime;
    }

    /// <summary>
    /// Finds the _nth weekday _dayOfweek of a month, starting with the month of cur, keeping
    /// cur's hour and minute. For example, _nth 2 and _dayOfweek 1 gives the second Monday.
    /// </summary>
    private DateTime NextNthWeekday(DateTime cur, DateTime next, int _nth, int _dayOfweek)
    {
        int _y = cur.Year;
        int _m = cur.Month;
        int _d = cur.Day;
        int _h = cur.Hour;
        int _mm = cur.Minute;
        TimeSpan _nowSpan;
        DateTime _now = DateTime.Now;
        // Candidates are compared with now by full tick count here, and with now and next by
        // minute keys after the loop.
        _nowSpan = new TimeSpan(_now.Ticks);
        int _mc = DateTime.DaysInMonth(_y, _m);
        bool flag = false;
        int count = 0;
        while (!flag)
        {
            count = 0;
            for (int i = 0; i < _mc; i++)
            {
                // Days are matched by their DayOfWeek number, so 0 is Sunday and 6 is Saturday.
                if ((int)new DateTime(_y, _m, i + 1).DayOfWeek == _dayOfweek)
                {
                    count++;
                    if (count == _nth)
                    {
                        DateTime _match = new DateTime(_y, _m, i + 1, _h, _mm, 0);
                        TimeSpan _matchSpan = new TimeSpan(_match.Ticks);
                        // The nth occurrence is taken only if it lies after now; otherwise the
                        // scan goes on to the next month.
                        if (_matchSpan.CompareTo(_nowSpan) > 0)
                        {
                            _d = i + 1;
                            flag = true;
                            break;
                        }
                    }
                    // Past the nth occurrence nothing more can match in this month, so the day
                    // loop ends early. An _nth larger than the month's count of that weekday never
                    // matches there.
                    if (count > _nth)
                    {
                        break;
                    }
                }
            }
            // No match in this month: rolls over to the next, wrapping December into January of
            // the next year.
            if (!flag)
            {
                if (_m == 12)
                {
                    _m = 1;
                    _y++;
                }
                else
                {
                    _m++;
                }
                _mc = DateTime.DaysInMonth(_y, _m);
            }
        }
        DateTime reTime = new DateTime(_y, _m, _d, _h, _mm, 0);
        // Not after now or not after next by minute keys: searches again from one month later.
        if (DateKeyComparer.CompareTimeKeys(DateTime.Now, reTime) > 0 || DateKeyComparer.CompareTimeKeys(next, reTime) >= 0)
        {
            reTime = NextNthWeekday(reTime.AddMonths(1), next, _nth, _dayOfweek);
        }
        return reTime;
    }


    /// <summary>
    /// Centers the setting dialog over the note, then clamps it into the work area. A note at top
    /// 10 and height 200 with a 400-high dialog gives -90, clamped to 0. ShowDialog blocks until
    /// the dialog closes.
    /// </summary>
    public void ShowReminderSetting(Note n)
    {
        ReminderSetting rs = new ReminderSetting(n);
        double ytop = n.Top + n.Height / 2 - rs.Height / 2;
        double xleft = n.Left + n.Width / 2 - rs.Width / 2;

        // The top edge is checked first, so a dialog taller than the work area stays at 0 rather
        // than being moved up.
        if (ytop < 0)
        {
            ytop = 0;
        }
        else if (ytop + rs.Height > SystemParameters.WorkArea.Height)
        {
            ytop = SystemParameters.WorkArea.Height - rs.Height;
        }
        if (xleft < 0)
        {
            xleft = 0;
        }
        else if (xleft + rs.Width > SystemParameters.WorkArea.Width)
        {
            xleft = SystemParameters.WorkArea.Width - rs.Width;
        }
        rs.Left = xleft;
        rs.Top = ytop;
        rs.ShowDialog();
    }

    /// <summary>
    /// Same centering and clamping as ShowReminderSetting, but around a reminder alert and for the
    /// reminder with this ID.
    /// </summary>
    public void PositionReminderSetting(ReminderAlert ra, Guid ID)
    {
        ReminderSetting rs = new ReminderSetting(ra, ID);
        // The alert is Topmost, so the setting window opened from it is too, and shows above it.
        rs.Topmost = true;
        double ytop = ra.Top + ra.Height / 2 - rs.Height / 2;
        double xleft = ra.Left + ra.Width / 2 - rs.Width / 2;

        if (ytop < 0)
        {
            ytop = 0;
        }
        else if (ytop + rs.Height > SystemParameters.WorkArea.Height)
        {
            ytop = SystemParameters.WorkArea.Height - rs.Height;
        }
        if (xleft < 0)
        {
            xleft = 0;
        }
        else if (xleft + rs.Width > SystemParameters.WorkArea.Width)
        {
            xleft = SystemParameters.WorkArea.Width - rs.Width;
        }
        rs.Left = xleft;
        rs.Top = ytop;
        rs.ShowDialog();
    }

    /// <summary>
    /// Centers on the memoboard window without clamping, so the dialog can reach past the work
    /// area.
    /// </summary>
    public void CenterReminderSettingOnMemoboard(NoteControl n)
    {
        ReminderSetting rs = new ReminderSetting(n);
        rs.Left = MemoboardManager.GetInstance().memoboardWindow.Left + MemoboardManager.GetInstance().memoboardWindow.Width / 2 - rs.Width / 2;
        rs.Top = MemoboardManager.GetInstance().memoboardWindow.Top + MemoboardManager.GetInstance().memoboardWindow.Height / 2 - rs.Height / 2;
        rs.ShowDialog();
    }

    /// <summary>
    /// Centers any window over a desktop note, clamps it to the work area and shows it as a modal
    /// dialog.
    /// </summary>
    public void CenterWindowOnNote(Note n, Window cWind)
    {
        double ytop = n.Top + n.Height / 2 - cWind.Height / 2;
        double xleft = n.Left + n.Width / 2 - cWind.Width / 2;

        if (ytop < 0)
        {
            ytop = 0;
        }
        else if (ytop + cWind.Height > SystemParameters.WorkArea.Height)
        {
            ytop = SystemParameters.WorkArea.Height - cWind.Height;
        }
        if (xleft < 0)
        {
            xleft = 0;
        }
        else if (xleft + cWind.Width > SystemParameters.WorkArea.Width)
        {
            xleft = SystemParameters.WorkArea.Width - cWind.Width;
        }
        cWind.Left = xleft;
        cWind.Top = ytop;
        cWind.ShowDialog();
    }

    /// <summary>
    /// The control's position comes from its Canvas.Top and Canvas.Left values, which are relative
    /// to its canvas, yet they are clamped against the work area.
    /// </summary>
    public void CenterWindowOnNoteControl(NoteControl n, Window cWind)
    {
        double ytop = Convert.ToDouble(n.GetValue(Canvas.TopProperty)) + n.Height / 2 - cWind.Height / 2;
        double xleft = Convert.ToDouble(n.GetValue(Canvas.LeftProperty)) + n.Width / 2 - cWind.Width / 2;

        if (ytop < 0)
        {
            ytop = 0;
        }
        else if (ytop + cWind.Height > SystemParameters.WorkArea.Height)
        {
            ytop = SystemParameters.WorkArea.Height - cWind.Height;
        }
        if (xleft < 0)
        {
            xleft = 0;
        }
        else if (xleft + cWind.Width > SystemParameters.WorkArea.Width)
        {
            xleft = SystemParameters.WorkArea.Width - cWind.Width;
        }
        cWind.Left = xleft;
        cWind.Top = ytop;
        cWind.ShowDialog();
    }
}

/// <summary>
/// 便条纸菜单的显示
/// </summary>
public sealed class MenuLauncher
{
    public MenuLauncher()
    {
    }
    /// <summary>
    /// Creates a new menu popup for the type, anchored above placementTarget, and hands it source;
    /// types not listed show nothing. placementTarget must be a UIElement or the cast throws.
    /// </summary>
    public static void ShowMenu<T>(T source, object placementTarget, MemoMenuType type)
    {
        if (type == MemoMenuType.Note)
        {
            new NewNote()
            {
                Placement = PlacementMode.Top,
                AllowsTransparency = true,
                PlacementTarget = (UIElement)placementTarget,
            }.ShowMenu<T>(source);
        }
        else if (type == MemoMenuType.NoteTool)
        {
            new Tools()
            {
                Placement = PlacementMode.Top,
                AllowsTransparency = true,
                PlacementTarget = (UIElement)placementTarget,
            }.ShowMenu<T>(source);
        }
        else if (type == MemoMenuType.Memoboard)
        {
            new Memoboard()
            {
                Placement = PlacementMode.Top,
                AllowsTransparency = true,
                PlacementTarget = (UIElement)placementTarget,
            }.ShowMenu<T>(source);
        }
        else if (type == MemoMenuType.Help)
        {
            new Help()
            {
                Placement = PlacementMode.Top,
                AllowsTransparency = true,
                PlacementTarget = (UIElement)placementTarget,
            }.ShowMenu<T>(source);
        }
        else if (type == MemoMenuType.MemoboardTool)
        {
            new MemoboardEdit()
            {
                // This menu alone opens at the mouse pointer instead of above the target.
                Placement = PlacementMode.MousePoint,
                AllowsTransparency = true,
                PlacementTarget = (UIElement)placementTarget,
            }.ShowMenu<T>(source);
        }
        else if (type == MemoMenuType.Trash)
        {
            new Trash()
            {
                Placement = PlacementMode.Top,
                AllowsTransparency = true,
                PlacementTarget = (UIElement)placementTarget,
            }.ShowMenu<T>(source);
        }
    }
}

/// <summary>
/// 渐变背景画刷
/// </summary>
public sealed class GradientBrushFactory
{
    public GradientBrushFactory()
    {
    }

    /// <summary>
    /// Each call builds a new diagonal brush with three bands of the color at offsets 0.2, 0.5 and
    /// 0.9, separated by transparent stops, at opacity 0.75.
    /// </summary>
    public static Brush CreateGradientBrush(Color mainColor)
    {
        LinearGradientBrush poinBrush = new LinearGradientBrush
        {
            StartPoint = new Point(0, 0),
            EndPoint = new Point(1, 1),
            Opacity = 0.75,
            GradientStops =
            {
                new GradientStop( Colors.Transparent, 0),
                new GradientStop( mainColor, 0.2),
                new GradientStop( Colors.Transparent, 0.4),
                new GradientStop( mainColor, 0.5),
                new GradientStop( Colors.Transparent, 0.7),
                new GradientStop( mainColor, 0.9),
                new GradientStop( Colors.Transparent, 1)
            }
        };

        return poinBrush;
    }

    /// <summary>
    /// Same band layout as CreateGradientBrush, with WhiteSmoke as the color.
    /// </summary>
    public static Brush CreateDefaultGradientBrush()
    {
        LinearGradientBrush whiteBrush = new LinearGradientBrush
        {
            StartPoint = new Point(0, 0),
            EndPoint = new Point(1, 1),
            Opacity = 0.75,
            GradientStops =
            {
                new GradientStop( Colors.Transparent, 0),
                new GradientStop( Colors.WhiteSmoke, 0.2),
                new GradientStop( Colors.Transparent, 0.4),
                new GradientStop( Colors.WhiteSmoke, 0.5),
                new GradientStop( Colors.Transparent, 0.7),
                new GradientStop( Colors.WhiteSmoke, 0.9),
                new GradientStop( Colors.Transparent, 1)
            }
        };

        return whiteBrush;
    }
}

/// <summary>
/// 全局共享的静态值
/// </summary>
public sealed class SharedHolder<T>
{
    /// <summary>
    /// Each closed type such as SharedHolder&lt;int&gt; has its own static field, so every T gets
    /// one separate shared value.
    /// </summary>
    public static T Instance;

    public SharedHolder()
    {
    }
}

/// <summary>
/// 定时检查到期的提醒
/// </summary>
public sealed class ReminderScheduler
{
    private static ReminderScheduler instance;
    private List<ReminderModel> dueReminders = new List<ReminderModel>();
    /// <summary>
    /// Constructing loads ReminderList and starts a 30-second check timer, so each call to this
    /// public constructor adds another running timer beside the singleton's.
    /// </summary>
    public ReminderScheduler()
    {
        checkTimer = new DispatcherTimer();
        checkTimer.Tick += new EventHandler(ShowMessage);
        checkTimer.Interval = TimeSpan.FromMinutes(0.5);
        ReminderList.Init();
        checkTimer.Start();
    }

    /// <summary>
    /// Created on first use; from then on the reminder timer keeps running.
    /// </summary>
    public static ReminderScheduler GetInstance()
    {
        if (instance == null)
        {
            instance = new ReminderScheduler();
        }
        return instance;
    }
    public DispatcherTimer checkTimer;

    /// <summary>
    /// Runs on each timer tick: gathers due reminders, acts on each, then removes them from
    /// ReminderList.List by ID.
    /// </summary>
    private void ShowMessage(object sender, EventArgs e)
    {
        // The lock on ReminderList.List is held for the whole pass, so code that locks the same
        // list waits until due entries are removed.
        lock (ReminderList.List)
        {
            if (ReminderList.List.Count > 0)
            {
                for (int i = 0; i < ReminderList.List.Count; i++)
                {
                    if (ReminderList.List[i].IsSnooze)
                    {
                        DateTime snoozeTime = ReminderList.List[i].SnoozeReminderTime;
                        // Due once the snooze time plus EarlierTime minutes is not after now; an
                        // EarlierTime of -5 makes a 10:00 time due from 9:55.
                        if (DateKeyComparer.CompareTimeKeys(snoozeTime.AddMinutes(Convert.ToDouble(ReminderList.List[i].EarlierTime)), DateTime.Now) <= 0)
                        {
                            dueReminders.Add(ReminderList.List[i]);
                        }
                    }
                    else
                    {
                        // Same test on the normal reminder time.
                        if (DateKeyComparer.CompareTimeKeys(ReminderList.List[i].ReminderTime.AddMinutes(Convert.ToDouble(ReminderList.List[i].EarlierTime)), DateTime.Now) <= 0)
                        {
                            dueReminders.Add(ReminderList.List[i]);
                        }
                    }
                }
                if (dueReminders.Count > 0)
                {
                    foreach (ReminderModel re in dueReminders)
                    {
                        // Trash reminders delete the note on the desktop and on the memoboard
                        // through their own click handlers; errors are swallowed and nothing else
                        // is done for it.
                        if (re.IsTrash)
                        {
                            try
                            {

                                Note n = DesktopNotesManager.GetInstance().FindNote(re.NoteID);
                                if (n != null)
                                {
                                    n.OnDeleteClicked(n.TrashButtonBorder, null);
                                }

                                NoteControl nm = MemoboardManager.GetInstance().FindNote(re.NoteID);
                                if (nm != null)
                                {
                                    nm.toolTrash_MouseLeftButtonDown(nm.btnCloseToTrash, null);
                                }
                            }
                            catch { }


                            continue;
                        }
                        // Shows an alert once per reminder; IsShowed is set even if creating or
                        // showing the alert throws.
                        if (re.IsShowMessage && !re.IsShowed)
                        {
                            try
                            {
                                ReminderAlert alert = new ReminderAlert();
                                alert.Show();
                                alert.SetMessage(re);
                            }
                            catch { }
                            re.IsShowed = true;
                        }

                        // A program launch runs only when no message is shown, so a reminder with
                        // both shows the alert and launches nothing.
                        if (re.IsLaunch && !re.IsShowMessage)
                        {
                            try
                            {
                                Process launchApp = Process.Start(re.Launch);
                            }
                            // A program that does not start leaves its reminder as it is, so it
                            // comes again at the next program start.
                            catch { continue; }
                            // A one-time launch reminder clears the note's reminder flag and
                            // deletes the stored reminder.
                            if (!re.IsRepeat)
                            {
                                NoteServer notes = new NoteServer();
                                notes.UpdateHasReminder(false, re.NoteID);
                                ReminderServer rs = new ReminderServer();
                                rs.Delete(re.NoteID);
                            }
                            else
                            {
                                // A repeating one gets its next time, loses its snooze and is
                                // saved, so the new time is used when the list is next loaded.
                                re.ReminderTime = DesktopNotesManager.GetInstance().ComputeNextReminder(re);
                                re.IsSnooze = false;
                                ReminderServer rsx = new ReminderServer();
                                rsx.SaveDatatoDb(re);
                            }
                            ReminderSetting.RefreshNoteMark(re.NoteID);
                        }
                    }
                    // All due reminders leave the in-memory list, including those that failed to
                    // launch or only showed an alert.
                    ReminderList.List.RemoveAll(a => dueReminders.Select(b => b.ID).ToList().Contains(a.ID));
                    dueReminders.Clear();
                }
            }
        }
    }

}

/// <summary>
/// 热键管理
/// </summary>
public sealed class HotkeyManager
{
    private static HotkeyManager instance;
    private List<HotkeyModel> hotkeyList;

    private HotKeyRegistration hotkey01, hotkey02, hotkey03, hotkey04, hotkey05, hotkey06;
    /// <summary>
    /// Read when the manager is created, so the main window must already be set; every hotkey is
    /// registered on it.
    /// </summary>
    private Window wind = Application.Current.MainWindow;

    /// <summary>
    /// Loads the stored hotkeys and registers ids 1 to 6 with their handlers; other ids are
    /// ignored. Any failure rethrows, leaving instance null so the next GetInstance tries again.
    /// </summary>
    private HotkeyManager()
    {
        try
        {
            hotkeyList = HotkeyServer.GHotkeyModelList();
            HotKeyRegistration.ModifierKeys _mf = HotKeyRegistration.ModifierKeys.None;
            System.Windows.Forms.Keys _key = System.Windows.Forms.Keys.None;
            // _mf and _key are reused across iterations; SetKey resets both before filling them.
            foreach (HotkeyModel hm in hotkeyList)
            {
                switch (hm.Id)
                {
                    case 1:
                        SetKey(hm, ref _mf, ref _key);
                        try
                        {
                            hotkey01 = new HotKeyRegistration(wind, _mf, _key, hm.Hotkey);
                            hotkey01.AddPressedHandler(new HotKeyRegistration.HotKeyPressedHandler(OpenMemoboard));
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        break;

                    case 2:
                        SetKey(hm, ref _mf, ref _key);
                        try
                        {
                            hotkey02 = new HotKeyRegistration(wind, _mf, _key, hm.Hotkey);
                            hotkey02.AddPressedHandler(new HotKeyRegistration.HotKeyPressedHandler(CreateRandomNote));
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        break;

                    case 3:
                        SetKey(hm, ref _mf, ref _key);
                        try
                        {
                            hotkey03 = new HotKeyRegistration(wind, _mf, _key, hm.Hotkey);
                            hotkey03.AddPressedHandler(new HotKeyRegistration.HotKeyPressedHandler(ShowHideAllFooters));
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        break;

                    case 4:
                        SetKey(hm, ref _mf, ref _key);
                        try
                        {
                            hotkey04 = new HotKeyRegistration(wind, _mf, _key, hm.Hotkey);
                            hotkey04.AddPressedHandler(new HotKeyRegistration.HotKeyPressedHandler(HideAllNotes));
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        break;

                    case 5:
                        SetKey(hm, ref _mf, ref _key);
                        try
                        {
                            hotkey05 = new HotKeyRegistration(wind, _mf, _key, hm.Hotkey);
                            hotkey05.AddPressedHandler(new HotKeyRegistration.HotKeyPressedHandler(ShowAllNotes));
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        break;

                    case 6:
                        SetKey(hm, ref _mf, ref _key);
                        try
                        {
                            hotkey06 = new HotKeyRegistration(wind, _mf, _key, hm.Hotkey);
                            hotkey06.AddPressedHandler(new HotKeyRegistration.HotKeyPressedHandler(ActivateAllMemo));
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    /// <summary>
    /// Created on first use, which registers all stored hotkeys at once.
    /// </summary>
    public static HotkeyManager GetInstance()
    {
        if (instance == null)
        {
            instance = new HotkeyManager();
        }
        return instance;
    }

    /// <summary>
    /// 注销已经存在的热键，并且重新注册新的热键
    /// </summary>
    /// <param name="hm"></param>
    public void UpdateHotkey(HotkeyModel hm)
    {
        HotKeyRegistration.ModifierKeys _mf = HotKeyRegistration.ModifierKeys.None;
        System.Windows.Forms.Keys _key = System.Windows.Forms.Keys.None;
        // Needs a registration made by the constructor for this id, otherwise the field is null.
        // Ids outside 1 to 6 change nothing.
        switch (hm.Id)
        {
            case 1:
                SetKey(hm, ref _mf, ref _key);
                try
                {
                    hotkey01.Reregister(wind, _mf, _key, hm.Hotkey);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                break;

            case 2:
                SetKey(hm, ref _mf, ref _key);
                try
                {
                    hotkey02.Reregister(wind, _mf, _key, hm.Hotkey);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                break;

            case 3:
                SetKey(hm, ref _mf, ref _key);
                try
                {
                    hotkey03.Reregister(wind, _mf, _key, hm.Hotkey);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                break;

            case 4:
                SetKey(hm, ref _mf, ref _key);
                try
                {
                    hotkey04.Reregister(wind, _mf, _key, hm.Hotkey);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                break;

            case 5:
                SetKey(hm, ref _mf, ref _key);
                try
                {
                    hotkey05.Reregister(wind, _mf, _key, hm.Hotkey);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                break;

            case 6:
                SetKey(hm, ref _mf, ref _key);
                try
                {
                    hotkey06.Reregister(wind, _mf, _key, hm.Hotkey);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                break;
        }
    }

    /// <summary>
    /// Turns the stored WPF keys into a modifier set and a key. Modifiers are read from the first
    /// two entries, plain keys from the first three and OR-ed together. [LeftCtrl, Q] gives Control
    /// and Q; [LeftCtrl, LeftShift, Q] gives Control and Shift with Q. At least one entry is
    /// required.
    /// </summary>
    private void SetKey(HotkeyModel hm, ref HotKeyRegistration.ModifierKeys _mf, ref System.Windows.Forms.Keys _key)
    {
        _mf = HotKeyRegistration.ModifierKeys.None;
        // WPF keys go through their virtual key code into Forms.Keys, so LeftCtrl arrives as
        // LControlKey.
        if (IsSystemKey((System.Windows.Forms.Keys)KeyInterop.VirtualKeyFromKey(hm.HotkeyCode[0])))
        {
            _mf = ReadModifiers((System.Windows.Forms.Keys)KeyInterop.VirtualKeyFromKey(hm.HotkeyCode[0]));
        }
        if (hm.HotkeyCode.Count > 1)
            if (IsSystemKey((System.Windows.Forms.Keys)KeyInterop.VirtualKeyFromKey(hm.HotkeyCode[1])))
            {
                _mf = _mf | ReadModifiers((System.Windows.Forms.Keys)KeyInterop.VirtualKeyFromKey(hm.HotkeyCode[1]));
            }
        // A first entry that is a modifier leaves the key at None until a later entry sets it.
        _key = System.Windows.Forms.Keys.None;
        if (!IsSystemKey((System.Windows.Forms.Keys)KeyInterop.VirtualKeyFromKey(hm.HotkeyCode[0])))
        {
            _key = (System.Windows.Forms.Keys)KeyInterop.VirtualKeyFromKey(hm.HotkeyCode[0]);
        }

        if (hm.HotkeyCode.Count > 1)
            if (!IsSystemKey((System.Windows.Forms.Keys)KeyInterop.VirtualKeyFromKey(hm.HotkeyCode[1])))
            {
                _key = _key | (System.Windows.Forms.Keys)KeyInterop.VirtualKeyFromKey(hm.HotkeyCode[1]);
            }

        if (hm.HotkeyCode.Count > 2)
            if (!IsSystemKey((System.Windows.Forms.Keys)KeyInterop.VirtualKeyFromKey(hm.HotkeyCode[2])))
            {
                _key = _key | (System.Windows.Forms.Keys)KeyInterop.VirtualKeyFromKey(hm.HotkeyCode[2]);
            }
    }

    /// <summary>
    /// Maps one key to its modifier flag, or None. It must list the same keys as IsSystemKey, since
    /// SetKey uses both on the same entry.
    /// </summary>
    private HotKeyRegistration.ModifierKeys ReadModifiers(System.Windows.Forms.Keys hotkeys)
    {
        if (hotkeys == System.Windows.Forms.Keys.LControlKey ||
                   hotkeys == System.Windows.Forms.Keys.RControlKey ||
            hotkeys == System.Windows.Forms.Keys.Control ||
            hotkeys == System.Windows.Forms.Keys.ControlKey)
        {
            return HotKeyRegistration.ModifierKeys.Control;
        }
        if (hotkeys == System.Windows.Forms.Keys.LShiftKey ||
                   hotkeys == System.Windows.Forms.Keys.RShiftKey ||
            hotkeys == System.Windows.Forms.Keys.Shift ||
            hotkeys == System.Windows.Forms.Keys.ShiftKey)
        {
            return HotKeyRegistration.ModifierKeys.Shift;
        }
        // An Alt key read from a WPF key comes as LMenu or RMenu, so those count as Alt too.
        if (hotkeys == System.Windows.Forms.Keys.Alt || hotkeys == System.Windows.Forms.Keys.Menu || hotkeys == System.Windows.Forms.Keys.LMenu || hotkeys == System.Windows.Forms.Keys.RMenu)
        {
            return HotKeyRegistration.ModifierKeys.Alt;
        }
        if (hotkeys == System.Windows.Forms.Keys.LWin || hotkeys == System.Windows.Forms.Keys.RWin)
        {
            return HotKeyRegistration.ModifierKeys.Windows;
        }

        return HotKeyRegistration.ModifierKeys.None;
    }

    /// <summary>
    /// True for the Control, Shift, Alt and Windows keys, both sides and generic forms; such keys
    /// are read as modifiers, never as the main key.
    /// </summary>
    private bool IsSystemKey(System.Windows.Forms.Keys hotkeys)
    {
        if (hotkeys == System.Windows.Forms.Keys.LControlKey ||
                   hotkeys == System.Windows.Forms.Keys.RControlKey ||
            hotkeys == System.Windows.Forms.Keys.Control ||
            hotkeys == System.Windows.Forms.Keys.ControlKey)
        {
            return true;
        }
        if (hotkeys == System.Windows.Forms.Keys.LShiftKey ||
                   hotkeys == System.Windows.Forms.Keys.RShiftKey ||
            hotkeys == System.Windows.Forms.Keys.Shift ||
            hotkeys == System.Windows.Forms.Keys.ShiftKey)
        {
            return true;
        }
        if (hotkeys == System.Windows.Forms.Keys.Alt || hotkeys == System.Windows.Forms.Keys.Menu || hotkeys == System.Windows.Forms.Keys.LMenu || hotkeys == System.Windows.Forms.Keys.RMenu)
        {
            return true;
        }
        if (hotkeys == System.Windows.Forms.Keys.LWin || hotkeys == System.Windows.Forms.Keys.RWin)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Opens the memoboard on the special New memo and gives its window focus.
    /// </summary>
    private void OpenMemoboard()
    {
        MemoboardManager.GetInstance().ShowMemoboard(PicklistServer.GetSpecialMemoID(SpecialMemoType.New));
        MemoboardManager.GetInstance().memoboardWindow.SetFocus(null, null);
    }

    /// <summary>
    /// Creates a desktop note with a random color and empty text.
    /// </summary>
    private void CreateRandomNote()
    {
        NoteManager.CreateNote(NoteManager.PickRandomNoteColor(), string.Empty);
    }

    private void ShowHideAllFooters()
    {
        DesktopNotesManager.GetInstance().ToggleNoteFooters();
    }

    /// <summary>
    /// Hides loaded notes and stores that desktop notes are not shown.
    /// </summary>
    private void HideAllNotes()
    {
        DesktopNotesManager.GetInstance().SetNotesVisible(false);
        new ConfigServer().UpdateIsShowDesktopNotes(false);
    }

    /// <summary>
    /// Shows loaded notes and stores that desktop notes are shown.
    /// </summary>
    private void ShowAllNotes()
    {
        DesktopNotesManager.GetInstance().SetNotesVisible(true);
        new ConfigServer().UpdateIsShowDesktopNotes(true);
    }

    /// <summary>
    /// Brings each loaded desktop note forward.
    /// </summary>
    private void ActivateAllMemo()
    {
        DesktopNotesManager.GetInstance().ActivateNotes();
    }

    /// <summary>
    /// Unregisters the hotkey with this id, using the keys computed from the model.
    /// </summary>
    public void UnregisterHotkey(HotkeyModel hm)
    {
        HotKeyRegistration.ModifierKeys _mf = HotKeyRegistration.ModifierKeys.None;
        System.Windows.Forms.Keys _key = System.Windows.Forms.Keys.None;
        // The keys are computed again from hm, so hm must still hold the keys that were
        // registered. A null registration for the id throws.
        switch (hm.Id)
        {
            case 1:
                SetKey(hm, ref _mf, ref _key);
                hotkey01.Unregister(wind, _mf, _key);
                break;

            case 2:
                SetKey(hm, ref _mf, ref _key);
                hotkey02.Unregister(wind, _mf, _key);
                break;

            case 3:
                SetKey(hm, ref _mf, ref _key);
                hotkey03.Unregister(wind, _mf, _key);
                break;

            case 4:
                SetKey(hm, ref _mf, ref _key);
                hotkey04.Unregister(wind, _mf, _key);
                break;

            case 5:
                SetKey(hm, ref _mf, ref _key);
                hotkey05.Unregister(wind, _mf, _key);
                break;

            case 6:
                SetKey(hm, ref _mf, ref _key);
                hotkey06.Unregister(wind, _mf, _key);
                break;
        }
    }
}
