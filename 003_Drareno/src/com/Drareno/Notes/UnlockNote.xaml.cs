/*
 * A modal password dialog that ends with DialogResult true once the entry is accepted and
 * otherwise stays open. With a note it also offers unlock or lock again, which the caller reads
 * afterwards through GetSelectedMode; without one that choice is hidden.
 */
using System.Windows;
using System.Windows.Controls;
using com.Drareno.SqliteServer;
using com.Drareno.Resource;

namespace com.Drareno.Notes
{
    /// <summary>
    /// 输入密码。还没有密码时，输入的就成为密码；之后必须与之相同
    /// </summary>
    public sealed partial class UnlockNote : Window
    {
        /// <summary>
        /// Used when no note is involved; it passes null on.
        /// </summary>
        public UnlockNote()
            : this(null)
        {
        }

        /// <summary>
        /// 为便签打开时可以选择解锁或重新锁定
        /// </summary>
        public UnlockNote(Note note)
        {
            InitializeComponent();
            this.FontFamily = libLan.Instance().FontFamily;
            this.Title = libLan.I18N("unlockNote.Title");
            PasswordLabel.Text = libLan.I18N(PasswordLabel, "unlockNote.", string.Empty);
            foreach (ContentControl control in new ContentControl[] { UnlockRadio, LockAgainRadio, OkButton, CancelButton })
            {
                control.Content = libLan.I18N(control, "unlockNote.", string.Empty);
            }
            if (note == null)
            {
                ModePanel.Visibility = Visibility.Collapsed;
            }
            PasswordBox.Focus();
        }

        public PasswordMode GetSelectedMode()
        {
            return LockAgainRadio.IsChecked == true ? PasswordMode.LockAgain : PasswordMode.Unlock;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            UserServer userServer = new UserServer();
            if (!userServer.HasPassword())
            {
                // A first entry is stored without a second typing to confirm it, even when it is
                // empty.
                userServer.SetPassword(PasswordBox.Password);
                // Setting DialogResult closes a window shown with ShowDialog.
                DialogResult = true;
            }
            else if (PasswordBox.Password == userServer.GetDESPassword())
            {
                DialogResult = true;
            }
            else
            {
                MessageText.Text = libLan.I18N("unlockNote.WrongPassword");
                // The box is emptied for a retry while the dialog stays open.
                PasswordBox.Clear();
            }
        }
    }
}
