/*
 * Edits the reminder stored for a note, keyed by note ID. Each constructor resolves a note ID and
 * calls Load, which fills the choice lists, reads the stored reminder or builds a default, and
 * copies it into the controls through ShowReminder. OK rebuilds the model from the controls,
 * encoding the repeat rule through GetRepeatTime, saves it and refreshes the note's marks with the
 * static RefreshNoteMark. Delete clears the note's flag and removes the row. Both then close any
 * alert the window was opened from, and the reminder field carries the model between these steps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using com.Drareno.Model;
using com.Drareno.Resource;
using com.Drareno.SqliteServer;
using com.Drareno.Utility;

namespace com.Drareno.Notes.Reminder
{
    /// <summary>
    /// 便签提醒设置
    /// </summary>
    public partial class ReminderSetting : Window
    {
        /// <summary>
        /// Units of repeat type 1, in the words ComputeNextReminder reads after the "|".
        /// </summary>
        private static readonly string[] units = { "minutes", "hours", "days", "weeks", "months", "years" };

        /// <summary>
        /// The model being edited. Fields with no control here, such as ID, NoteID, CreateTime and
        /// the sound repeat settings, pass through to the save unchanged.
        /// </summary>
        private ReminderModel reminder;
        /// <summary>
        /// Stays null unless the alert constructor set it, and CloseAlert only acts when it is set.
        /// </summary>
        private ReminderAlert alert;
        /// <summary>
        /// True when the note had no stored reminder; within this class it only decides whether
        /// Delete is enabled.
        /// </summary>
        private bool isNew;

        public ReminderSetting(Note n)
        {
            InitializeComponent();
            Load(n.NoteInfo.ID);
        }

        /// <summary>
        /// From an alert: ID is the reminder's own ID. The alert is closed once the reminder is
        /// saved or deleted here.
        /// </summary>
        public ReminderSetting(ReminderAlert ra, Guid ID)
        {
            InitializeComponent();
            alert = ra;
            // If no reminder carries the given ID, noteID stays Guid.Empty and Load is handed
            // that.
            Guid noteID = Guid.Empty;
            // Every reminder returned is scanned without breaking out, so if two carried the same
            // ID the last one's note would be used.
            foreach (ReminderModel rm in new ReminderServer().GetAllReminder(string.Empty))
            {
                if (rm.ID == ID)
                {
                    noteID = rm.NoteID;
                }
            }
            Load(noteID);
        }

        public ReminderSetting(NoteControl n)
        {
            InitializeComponent();
            Load(n.NoteInfo.ID);
        }

        private string _(string key)
        {
            return libLan.I18N(key);
        }

        #region 初始化

        /// <summary>
        /// Reads the note's reminder; a note with none gets a new one an hour from now, with the
        /// sound settings of the preferences.
        /// </summary>
        private void Load(Guid noteID)
        {
            // SetLanguage has to run first, because ShowReminder selects entries by index and by
            // item text in the lists it fills. Each constructor calls Load once, so the lists are
            // filled once.
            SetLanguage();
            reminder = new ReminderServer().GReminderModel(noteID);
            isNew = reminder == null;
            if (isNew)
            {
                ConfigModel config = ConfigProvider.GetInstance().LoadConfigModel();
                DateTime next = DateTime.Now.AddHours(1);
                reminder = new ReminderModel();
                reminder.ID = GUIDEx.Get();
                reminder.NoteID = noteID;
                // Seconds and finer parts are dropped so the time fits the hour and minute boxes;
                // for example, 14:07:42 now gives 15:07:00.
                reminder.ReminderTime = new DateTime(next.Year, next.Month, next.Day, next.Hour, next.Minute, 0);
                reminder.SnoozeReminderTime = reminder.ReminderTime;
                // Entry 1 is the interval type, and "1|days" matches what ShowReminder presets for
                // it: a count of 1 and the unit days.
                reminder.RepeatType = PicklistServer.GPicklistModel(1, "Reminder", "RepeatType");
                reminder.RepeatTime = "1|days";
                reminder.IsShowMessage = true;
                reminder.Sound = config.ReminderSound;
                reminder.IsRepeatSound = config.IsRepeatSound;
                reminder.SoundRepeatTimes = config.SoundRepeatTimes;
                // Stored as text; "0" means no shift of the reminder time.
                reminder.EarlierTime = "0";
                reminder.Launch = string.Empty;
                reminder.CreateTime = DateTime.Now;
                reminder.ModifyTime = DateTime.Now;
            }
            DeleteButton.IsEnabled = !isNew;
            ShowReminder();
        }

        private void SetLanguage()
        {
            this.FontFamily = libLan.Instance().FontFamily;
            this.Title = _("ReminderSetting_Title");
            TimeLabel.Text = _("ReminderSetting_Time");
            RepeatCheck.Content = _("ReminderSetting_Repeat");
            ShowMessageCheck.Content = _("ReminderSetting_ShowMessage");
            PlaySoundCheck.Content = _("ReminderSetting_PlaySound");
            LaunchCheck.Content = _("ReminderSetting_Launch");
            TrashCheck.Content = _("ReminderSetting_Trash");
            EarlierLabel.Text = _("ReminderSetting_Earlier");
            SoundBrowseButton.Content = _("ReminderSetting_Browse");
            LaunchBrowseButton.Content = _("ReminderSetting_Browse");
            OkButton.Content = _("ReminderSetting_OK");
            DeleteButton.Content = _("ReminderSetting_Delete");
            CancelButton.Content = _("ReminderSetting_Cancel");

            // The index equals the hour, and the MinuteBox index equals the minute, so
            // ShowReminder and OkButton_Click convert between them by index alone.
            for (int i = 0; i < 24; i++)
            {
                HourBox.Items.Add(i.ToString("00"));
            }
            for (int i = 0; i < 60; i++)
            {
                MinuteBox.Items.Add(i.ToString("00"));
                // Items run from "1" to "60", so index 0 is an interval of 1.
                IntervalBox.Items.Add((i + 1).ToString());
            }
            for (int i = 1; i <= 4; i++)
            {
                // Entry i sits at index i - 1, which is the offset ShowReminder and OkButton_Click
                // apply to RepeatType.Index.
                RepeatTypeBox.Items.Add(_("ReminderSetting_RepeatType" + i));
            }
            foreach (string unit in units)
            {
                // The shown names are translated, so the chosen unit is mapped back through its
                // index into units and never through its text.
                IntervalUnitBox.Items.Add(_("ReminderSetting_" + unit));
            }
            for (int i = 1; i <= 31; i++)
            {
                // Day d sits at index d - 1, and its text is what case 2 stores.
                MonthDayBox.Items.Add(i.ToString());
            }
            for (int i = 1; i <= 5; i++)
            {
                NthBox.Items.Add(i.ToString());
            }
            // Weekday numbers follow DayOfWeek, 0 for Sunday, as ComputeNextReminder reads them.
            string[] dayNames = new CultureInfo(libLan.CultureName).DateTimeFormat.DayNames;
            for (int i = 0; i < 7; i++)
            {
                NthWeekdayBox.Items.Add(dayNames[i]);
                // Tag holds the weekday number as a string, so Array.IndexOf against the split
                // RepeatTime compares strings and GetRepeatTime writes it back as is.
                WeekdaysPanel.Children.Add(new CheckBox { Content = dayNames[i], Tag = i.ToString(), Margin = new Thickness(0, 0, 8, 0) });
            }
            foreach (string m in new string[] { "0", "5", "10", "15", "30", "60" })
            {
                // The list shows positive minutes, which ShowReminder and OkButton_Click negate.
                EarlierBox.Items.Add(m);
            }
        }

        /// <summary>
        /// Puts the reminder into the controls. RepeatTime is read in the form of its repeat type;
        /// the other types' controls keep their first entries.
        /// </summary>
        private void ShowReminder()
        {
            ReminderDate.SelectedDate = reminder.ReminderTime.Date;
            HourBox.SelectedIndex = reminder.ReminderTime.Hour;
            MinuteBox.SelectedIndex = reminder.ReminderTime.Minute;

            // The interval, month-day and nth-weekday controls are preset before the switch, the
            // interval ones to 1 day and the others from the reminder date, so whichever type is
            // chosen later has a value.
            IntervalBox.SelectedIndex = 0;
            IntervalUnitBox.SelectedIndex = 2;
            MonthDayBox.SelectedIndex = reminder.ReminderTime.Day - 1;
            // For example, a 17th that is a Friday gives month day index 16, nth index (17 - 1) /
            // 7 = 2, meaning the third, and weekday index 5.
            NthBox.SelectedIndex = (reminder.ReminderTime.Day - 1) / 7;
            NthWeekdayBox.SelectedIndex = (int)reminder.ReminderTime.DayOfWeek;
            string[] s = reminder.RepeatTime.Split('|');
            switch (reminder.RepeatType.Index)
            {
                case 1:
                    // A value not in "a|b" form leaves the preset controls as they are.
                    if (s.Length == 2)
                    {
                        IntervalBox.SelectedItem = s[0];
                        // A unit missing from units gives -1, which clears the selection.
                        IntervalUnitBox.SelectedIndex = Array.IndexOf(units, s[1]);
                    }
                    break;
                case 2:
                    // The whole RepeatTime is the day text, for example "17".
                    MonthDayBox.SelectedItem = reminder.RepeatTime;
                    break;
                case 3:
                    if (s.Length == 2)
                    {
                        // The weekday number comes first, then the nth, so "5|3" is the third
                        // Friday.
                        NthWeekdayBox.SelectedIndex = Convert.ToInt32(s[0]);
                        NthBox.SelectedItem = s[1];
                    }
                    break;
                case 4:
                    foreach (CheckBox cb in WeekdaysPanel.Children)
                    {
                        // For example, "1|3|5" checks Monday, Wednesday and Friday and unchecks
                        // the rest.
                        cb.IsChecked = Array.IndexOf(s, cb.Tag) >= 0;
                    }
                    break;
            }
            RepeatTypeBox.SelectedIndex = reminder.RepeatType.Index - 1;
            RepeatCheck.IsChecked = reminder.IsRepeat;
            // Called directly because the panels depend on both RepeatCheck and RepeatTypeBox,
            // which are set just above.
            ShowRepeatPanel();

            ShowMessageCheck.IsChecked = reminder.IsShowMessage;
            PlaySoundCheck.IsChecked = reminder.IsPlaySound;
            SoundBox.Text = reminder.Sound;
            LaunchCheck.IsChecked = reminder.IsLaunch;
            LaunchBox.Text = reminder.Launch;
            TrashCheck.IsChecked = reminder.IsTrash;
            // The scheduler adds EarlierTime to the reminder time, so minutes earlier are kept
            // negative.
            EarlierBox.SelectedItem = (0 - Convert.ToDouble(reminder.EarlierTime)).ToString();
            // An offset missing from the list, for example "-20" shown as "20", selects nothing
            // and falls back to 0.
            if (EarlierBox.SelectedIndex < 0)
            {
                EarlierBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Only the controls of the chosen repeat type are shown, and none when it does not repeat.
        /// </summary>
        private void ShowRepeatPanel()
        {
            // Type 0 means no repeat. For example, repeat checked with index 2 selected gives type
            // 3 and shows only NthWeekdayPanel.
            int type = RepeatCheck.IsChecked == true ? RepeatTypeBox.SelectedIndex + 1 : 0;
            RepeatTypeBox.IsEnabled = type > 0;
            IntervalPanel.Visibility = type == 1 ? Visibility.Visible : Visibility.Collapsed;
            MonthDayPanel.Visibility = type == 2 ? Visibility.Visible : Visibility.Collapsed;
            NthWeekdayPanel.Visibility = type == 3 ? Visibility.Visible : Visibility.Collapsed;
            WeekdaysPanel.Visibility = type == 4 ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region 保存

        /// <summary>
        /// RepeatTime in the form ComputeNextReminder parses for the chosen type: "N|unit", the
        /// day of the month, "weekday|nth", or the checked weekdays joined by "|".
        /// </summary>
        private string GetRepeatTime(int type)
        {
            switch (type)
            {
                case 1:
                    // For example, "2" with unit index 1 gives "2|hours"; the unit is written from
                    // units, not from the translated text.
                    return IntervalBox.SelectedItem + "|" + units[IntervalUnitBox.SelectedIndex];
                case 2:
                    return MonthDayBox.SelectedItem.ToString();
                case 3:
                    // Friday and "3" give "5|3".
                    return NthWeekdayBox.SelectedIndex + "|" + NthBox.SelectedItem;
                default:
                    List<string> days = new List<string>();
                    foreach (CheckBox cb in WeekdaysPanel.Children)
                    {
                        if (cb.IsChecked == true)
                        {
                            days.Add(cb.Tag.ToString());
                        }
                    }
                    // No weekday checked would never match, so the reminder's own weekday is used.
                    if (days.Count == 0)
                    {
                        days.Add(((int)reminder.ReminderTime.DayOfWeek).ToString());
                    }
                    // For example, Monday and Wednesday give "1|3".
                    return string.Join("|", days.ToArray());
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // With no date picked, today is used.
            DateTime date = ReminderDate.SelectedDate ?? DateTime.Today;
            reminder.ReminderTime = new DateTime(date.Year, date.Month, date.Day, HourBox.SelectedIndex, MinuteBox.SelectedIndex, 0);
            reminder.IsRepeat = RepeatCheck.IsChecked == true;
            // The type and rule are saved even when repeat is unticked, so they come back if it is
            // ticked again.
            reminder.RepeatType = PicklistServer.GPicklistModel(RepeatTypeBox.SelectedIndex + 1, "Reminder", "RepeatType");
            reminder.RepeatTime = GetRepeatTime(RepeatTypeBox.SelectedIndex + 1);
            // The scheduler plays a sound only through the alert it shows, so a sound shows the message.
            reminder.IsShowMessage = ShowMessageCheck.IsChecked == true || PlaySoundCheck.IsChecked == true;
            reminder.IsPlaySound = PlaySoundCheck.IsChecked == true;
            reminder.Sound = SoundBox.Text;
            reminder.IsLaunch = LaunchCheck.IsChecked == true;
            reminder.Launch = LaunchBox.Text;
            reminder.IsTrash = TrashCheck.IsChecked == true;
            // For example, "15" is stored as "-15".
            reminder.EarlierTime = (0 - Convert.ToDouble(EarlierBox.SelectedItem)).ToString();
            // A new time replaces any snooze.
            reminder.IsSnooze = false;
            reminder.SnoozeReminderTime = reminder.ReminderTime;
            reminder.ModifyTime = DateTime.Now;

            // The same call stores a new or an edited reminder; isNew is not consulted.
            new ReminderServer().SaveDatatoDb(reminder);
            // Runs after the save so the marks read the stored state.
            RefreshNoteMark(reminder.NoteID);
            CloseAlert();
            this.Close();
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // The flag and the row go before RefreshNoteMark, so it reads no reminder and hides
            // the marks.
            new NoteServer().UpdateHasReminder(false, reminder.NoteID);
            new ReminderServer().Delete(reminder.NoteID);
            RefreshNoteMark(reminder.NoteID);
            CloseAlert();
            this.Close();
        }

        private void CloseAlert()
        {
            if (alert != null)
            {
                alert.Close();
            }
        }

        /// <summary>
        /// Shows the note's reminder as now stored on the desktop note and the memoboard note, as
        /// the scheduler does after it reschedules or deletes one.
        /// </summary>
        public static void RefreshNoteMark(Guid noteID)
        {
            // Reads back from the store, not from an in-memory model, so it shows the result of a
            // save or a delete. A null model clears HasReminder and hides the mark.
            ReminderModel model = new ReminderServer().GReminderModel(noteID);
            // The note may be open on the desktop, on the memoboard, on both or on neither, and
            // each is updated only if found.
            Note n = DesktopNotesManager.GetInstance().FindNote(noteID);
            if (n != null)
            {
                n.NoteInfo.HasReminder = model != null;
                n.ReminderPanel.Visibility = model != null ? Visibility.Visible : Visibility.Collapsed;
                n.SetReminder(model);
            }
            NoteControl nm = MemoboardManager.GetInstance().FindNote(noteID);
            if (nm != null)
            {
                nm.NoteInfo.HasReminder = model != null;
                nm.SetReminderTip(model);
            }
        }

        #endregion

        #region 事件

        private void RepeatCheck_Changed(object sender, RoutedEventArgs e)
        {
            ShowRepeatPanel();
        }

        private void RepeatTypeBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowRepeatPanel();
        }

        private void SoundBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            // No filter is set, so any file can be picked.
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            if (dialog.ShowDialog() == true)
            {
                SoundBox.Text = dialog.FileName;
            }
        }

        private void LaunchBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            // The same dialog as for the sound, used for the program to start.
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            if (dialog.ShowDialog() == true)
            {
                LaunchBox.Text = dialog.FileName;
            }
        }

        #endregion
    }
}
