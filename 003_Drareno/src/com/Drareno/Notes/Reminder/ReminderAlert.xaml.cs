using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using com.Drareno.Model;
using com.Drareno.Resource;
using com.Drareno.SqliteServer;

namespace com.Drareno.Notes.Reminder
{
    /// <summary>
    /// 提醒到期时弹出的窗口
    /// </summary>
    public partial class ReminderAlert : Window
    {
        private ReminderModel reminder;
        private MediaPlayer player;
        private int playCount;

        public ReminderAlert()
        {
            InitializeComponent();
            this.FontFamily = libLan.Instance().FontFamily;
            this.Title = libLan.I18N("ReminderAlert_Title");
            DismissButton.Content = libLan.I18N("ReminderAlert_Dismiss");
            SnoozeButton.Content = libLan.I18N("ReminderAlert_Snooze");
            EditButton.Content = libLan.I18N("ReminderAlert_Edit");
            // Bottom right corner of the work area.
            this.Left = SystemParameters.WorkArea.Right - this.Width - 10;
            this.Top = SystemParameters.WorkArea.Bottom - this.Height - 10;
        }

        /// <summary>
        /// Shows the note of the due reminder, plays its sound and launches its program. The
        /// scheduler does neither for a reminder that shows a message.
        /// </summary>
        public void SetMessage(ReminderModel re)
        {
            reminder = re;
            TimeText.Text = (re.IsSnooze ? re.SnoozeReminderTime : re.ReminderTime).ToString("g");
            NoteModel note = new NoteServer().GetEntity(re.NoteID);
            if (note != null)
            {
                NoteTitleText.Text = note.Title;
                if (!note.IsLock)
                {
                    NoteContentText.Text = note.Content;
                }
            }
            if (re.IsPlaySound && !string.IsNullOrEmpty(re.Sound))
            {
                try
                {
                    player = new MediaPlayer();
                    player.MediaEnded += new EventHandler(player_MediaEnded);
                    player.Open(new Uri(re.Sound, UriKind.RelativeOrAbsolute));
                    player.Play();
                }
                catch { }
            }
            if (re.IsLaunch)
            {
                try
                {
                    Process.Start(re.Launch);
                }
                catch { }
            }
        }

        /// <summary>
        /// A repeating sound plays SoundRepeatTimes times in all.
        /// </summary>
        private void player_MediaEnded(object sender, EventArgs e)
        {
            playCount++;
            if (reminder.IsRepeatSound && playCount < reminder.SoundRepeatTimes)
            {
                player.Position = TimeSpan.Zero;
                player.Play();
            }
        }

        private void StopSound()
        {
            if (player != null)
            {
                player.Close();
                player = null;
            }
        }

        /// <summary>
        /// A one-off reminder is deleted and its note marked as having none. A repeating one gets
        /// its next time, leaves snooze and is saved, as the scheduler does for launch-only ones.
        /// </summary>
        private void DismissButton_Click(object sender, RoutedEventArgs e)
        {
            if (!reminder.IsRepeat)
            {
                new NoteServer().UpdateHasReminder(false, reminder.NoteID);
                new ReminderServer().Delete(reminder.NoteID);
            }
            else
            {
                reminder.ReminderTime = DesktopNotesManager.GetInstance().ComputeNextReminder(reminder);
                reminder.IsSnooze = false;
                new ReminderServer().SaveDatatoDb(reminder);
            }
            ReminderSetting.RefreshNoteMark(reminder.NoteID);
            this.Close();
        }

        /// <summary>
        /// Comes back after the preferences' snooze minutes. The scheduler adds EarlierTime to
        /// the snooze time too, so it is taken off here.
        /// </summary>
        private void SnoozeButton_Click(object sender, RoutedEventArgs e)
        {
            double snooze = Convert.ToDouble(ConfigProvider.GetInstance().LoadConfigModel().ReminderSnooze);
            reminder.IsSnooze = true;
            reminder.SnoozeReminderTime = DateTime.Now.AddMinutes(snooze - Convert.ToDouble(reminder.EarlierTime));
            new ReminderServer().SaveDatatoDb(reminder);
            ReminderSetting.RefreshNoteMark(reminder.NoteID);
            this.Close();
        }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            StopSound();
            DesktopNotesManager.GetInstance().PositionReminderSetting(this, reminder.ID);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            StopSound();
        }
    }
}
