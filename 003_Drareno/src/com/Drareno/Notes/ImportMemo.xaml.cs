/*
 * Imports a .sondb file chosen by the user. btnPath_Click fills the path box, and btnOk_Click
 * passes the trimmed path to BackupControler.Import2DB, then reloads ReminderList and refreshes
 * the memoboard window. Both buttons are disabled while the import runs and re-enabled on success
 * or failure, and errors are logged and shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using com.Drareno.Logging;
using com.Drareno.Resource;
using com.Drareno.SqliteServer;

namespace com.Drareno.Notes
{
    /// <summary>
    /// ImportMemo.xaml 的交互逻辑
    /// </summary>
    public sealed partial class ImportMemo : Window, IDisposable
    {
        public ImportMemo()
        {
            InitializeComponent();
            this.SetResourceReference();

        }
        private string GetResourceString(string key)
        {
            return libLan.I18N(key);
        }

        /// <summary>
        /// Set Resource Items.
        /// </summary>
        private void SetResourceReference()
        {
            this.FontFamily = libLan.Instance().FontFamily;
            this.Title = GetResourceString("52");
            TitleTextBlock.Text = GetResourceString("52");

            InstructionBold.Inlines.Clear();
            InstructionBold.Inlines.Add(GetResourceString("mu_impexp_import"));  // import

            PathPromptText.Text = GetResourceString("61");  // import...

            HintText.Text = GetResourceString("48");

            ImportBrowseButton.Content = GetResourceString("20");
            ImportButton.Content = GetResourceString("75");
            CancelButton.Content = GetResourceString("1");
        }

        /// <summary>
        /// Close the windows.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancelOrOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window that was opened with ShowDialog.
            this.DialogResult = false;
        }

        /// <summary>
        /// Import data from db file.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // A whitespace-only path counts as empty: the box gets a red border and nothing is
            // imported.
            if (string.IsNullOrEmpty(ImportPathTextBox.Text.Trim()))
            {
                ImportPathTextBox.BorderBrush = Brushes.Red;
                return;
            }
            try
            {
                CancelButton.IsEnabled = false;
                ImportButton.IsEnabled = false;
                // ReminderList.Init and RefreshAll run only after Import2DB returns without
                // throwing.
                BackupControler.Import2DB(ImportPathTextBox.Text.Trim());
                ReminderList.Init();
                CancelButton.IsEnabled = true;
                ImportButton.IsEnabled = true;
                MessageBox.Show(GetResourceString("60"));
                // The refresh runs only after the success message box is closed.
                MemoboardManager.GetInstance().memoboardWindow.RefreshAll();
            }
            catch (Exception ex)
            {
                // On failure the buttons are re-enabled here, because the lines that re-enable
                // them in the try block are skipped.
                CancelButton.IsEnabled = true;
                ImportButton.IsEnabled = true;
                TxtLog.AsynLog(LogSeverity.Error, "SoNote [ImportMemo.okButton_Click] : " + ex.Message);
                MessageBox.Show(ex.Message);
            }
        }

        private void btnPath_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            // The filter limits the choice to .sondb, the same file type Save2DB writes in
            // ExportMemo.
            dialog.DefaultExt = "*.sondb";
            dialog.Filter = "SoNote DB File" + "|*.sondb";
            bool? result = dialog.ShowDialog();
            if ((bool)result && result != null)
            {
                ImportPathTextBox.Text = dialog.FileName;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
        }

        ~ImportMemo()
        {
            Dispose(false);
        }
        #endregion

    }
}
