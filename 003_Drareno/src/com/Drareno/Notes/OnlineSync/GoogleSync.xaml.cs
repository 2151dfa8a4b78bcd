/*
 * Window that synchronises the local notes with a database file on Google Drive. The button click
 * first checks a registry key and may offer to launch an installer with elevation. It then reads
 * the options on the UI thread, disables both buttons, and can ask for an unlock through
 * UnlockNote. The actual work runs on a new thread in SyncWithDrive. There it logs in, lists the
 * Drive files and looks for one titled AppFilePath.tempDBName. If found, it downloads that file
 * and merges it through BackupControler.Sync, then updates the remote file. If not, it exports
 * everything into a new file and uploads it. Status text is posted to the UI thread through
 * ShowInfo, and the buttons are re-enabled through the Dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.IO;
using Com.Drareno.Google.GDrive;
using System.Collections.Generic;
using com.Drareno.Utility;
using com.Drareno.SqliteServer;
using com.Drareno.Logging;
using Microsoft.Win32;
using com.Drareno.Resource;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;

namespace com.Drareno.Notes.OnlineSync
{
    /// <summary>
    /// GoogleSync.xaml 的交互逻辑
    /// </summary>
    public sealed partial class GoogleSync : Window, IDisposable
    {
        public GoogleSync()
        {
            InitializeComponent(); 
            
            InitLanguage();

            // The status line starts empty and is filled only by ShowInfo during a sync.
            this.StatusText.Text = string.Empty;
        }

        private string I18N(string src)
        {
            return libLan.I18N(src);
        }
        private void InitLanguage()
        {
            this.FontFamily = libLan.Instance().FontFamily;
            this.Title = I18N("web.SynchroWindow.help.text"); 
            this.TitleText.Text = I18N("web.SynchroWindow.help.text");
            this.DescriptionText.Text = I18N("web.SynchroWindow.Login.text");
            this.PathLabel.Text = I18N("web.SynchroWindow.pwd.text");
            this.EncryptCheckBox.Content = I18N("web.SynchroWindow.DelRemote.text");
            this.InfoText.Text = I18N("web.SynchroWindow.pwdInfo.text"); 
            this.SyncButton.Content = I18N("web.SynchroWindow.OK.text");
            this.CancelButton.Content = I18N("menuCancel.text");
        }

        /// <summary>
        /// Returns true only when the subkey opens under HKEY_LOCAL_MACHINE. Both a missing key and
        /// an exception while opening it count as absent.
        /// </summary>
        private bool CheckMyOfflineDB()
        {
            RegistryKey myKey = null;

            try
            {
                myKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Classes\\WEK");
            }
            catch
            {
                return false;
            }

            if (myKey == null)
            {
                return false;
            }

            return true;
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckMyOfflineDB())
            {
                // Answering No aborts the sync. Answering Yes launches the installer and then
                // falls through to the sync below, without waiting for the installer to finish.
                if (MessageBox.Show(I18N("web.SynchroWindow.DNS.info"), string.Empty, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    try
                    {
                        ProcessStartInfo psi = new ProcessStartInfo();
                        psi.FileName = AppDomain.CurrentDomain.BaseDirectory + @"MyOfflineDB_Lite_Installer.exe";
                        psi.UseShellExecute = true;
                        // The "runas" verb requests elevation. It only takes effect because
                        // UseShellExecute is true.
                        psi.Verb = "runas";
                        Process p = new Process();
                        p.StartInfo = psi;
                        p.Start();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
                else
                {
                    return;
                }
            }

            // Control values are read here, on the UI thread, because the worker thread started
            // below must not touch the controls.
            bool bMergeRemote = AutoSyncCheckBox.IsChecked.Value;
            string strAccount = EmailTextBox.Text;
            bool bLock = EncryptCheckBox.IsChecked.Value;

            // Disabling both buttons stops a second click from starting another sync thread while
            // one runs. They are re-enabled on unlock cancel below or at the end of SyncWithDrive.
            CancelButton.IsEnabled = false;
            SyncButton.IsEnabled = false; 

            if(bLock)
            {
                UnlockNote un = new UnlockNote();

                // Centres the dialog over this window. For example, Left 100, Width 400 and a
                // dialog Width of 200 give 100 + 200 − 100 = 200.
                un.Left = this.Left + this.Width / 2 - un.Width / 2;
                un.Top = this.Top + this.Height / 2 - un.Height / 2;

                bool? chk = un.ShowDialog();
                // A null or false dialog result is treated as cancel.
                if (chk == null || !chk.Value)
                {
                    ShowInfo(I18N("web.SynchroWindow.cancel.info"), true);

                    SyncButton.IsEnabled = true;
                    CancelButton.IsEnabled = true;

                    return;
                }
            }

            // The worker thread keeps the window responsive during network and file work; every UI
            // update from it must go through the Dispatcher.
            Thread t = new Thread(delegate()
            {
                SyncWithDrive(bLock, strAccount, bMergeRemote);
            });
            t.Start();
        }

        public void SyncWithDrive(bool bLock, string strAccount, bool bMergeRemote)
        {
            try
            {
                ShowInfo(I18N("web.SynchroWindow.secpin.info")); 
                GDriveOp.LoginDrive(strAccount, bLock);

                ShowInfo(I18N("web.SynchroWindow.lookup.info")); 
                // GDriveOp.DriveService is used after LoginDrive above, so the login must come
                // first.
                List<Google.Apis.Drive.v2.Data.File> fileList = GDriveOp.RetrieveAllFiles(GDriveOp.DriveService);
                bool bRemoteFound = false;

                Google.Apis.Drive.v2.Data.File myFile = null;
                if (fileList != null && fileList.Count > 0)
                {
                    foreach (Google.Apis.Drive.v2.Data.File file in fileList)
                    {
                        // The first file whose title matches is taken; any later files with the
                        // same title are ignored.
                        if (file.Title.Equals(AppFilePath.tempDBName))
                        {
                            myFile = file;
                            // bRemoteFound is true when a remote copy was found, and selects the
                            // merge-and-update path below.
                            bRemoteFound = true;
                            break;
                        }
                    }

                    // myFile is null here only when files exist but none matches. An empty or null
                    // list skips this block entirely and goes straight to the create path.
                    if (myFile != null)
                    {
                        // Any stale local copy is removed before the download writes a new one.
                        if (File.Exists(AppFilePath.GetTempDbFile()))
                        {
                            File.Delete(AppFilePath.GetTempDbFile());
                        }

                        // Both streams are closed at the end of this block, so the downloaded file
                        // is complete before BackupControler.Sync reads it.
                        using (Stream fs = GDriveOp.DownloadFile(GDriveOp.DriveService.Authenticator, myFile))
                        using (FileStream wfs = new FileStream(AppFilePath.GetTempDbFile(), FileMode.Create))
                        {
                            StreamCopy(fs, wfs);
                            wfs.Flush();
                        }
                        ShowInfo(I18N("web.SynchroWindow.Refresh.OK"));
                    }
                    else
                    {
                        ShowInfo(I18N("web.SynchroWindow.Refresh.Fail"));
                    }
                }

                // Without a remote copy, all local notes are exported into the temp DB, with
                // bMergeRemote passed along, and uploaded as a new file. With one, the downloaded
                // file is synced and then written back to the same remote Id.
                if (!bRemoteFound)
                {
                    BackupControler.ExportAll2DB(bMergeRemote, AppFilePath.GetTempDbFile());
                    ShowInfo(I18N("web.SynchroWindow.CreateLocal.info")); 

                    GDriveOp.insertFile(GDriveOp.DriveService, AppFilePath.tempDBName, string.Empty, string.Empty, AppFilePath.sqliteMime, AppFilePath.GetTempDbFile());
                    ShowInfo(I18N("web.SynchroWindow.CreateRemote.info")); 
                }
                else
                {
                    BackupControler.Sync(AppFilePath.GetTempDbFile());
                    ShowInfo(I18N("web.SynchroWindow.CreateLocal.info")); 

                    GDriveOp.updateFile(GDriveOp.DriveService, myFile.Id, AppFilePath.tempDBName, string.Empty, AppFilePath.sqliteMime, AppFilePath.GetTempDbFile(), true);
                    ShowInfo(I18N("web.SynchroWindow.CreateRemote.info")); 
                }

                // A failure while clearing the log is swallowed, so it can't turn a completed sync
                // into the failure message.
                try
                {
                    new LogServer().ClearLog();
                }
                catch { }
            }
            catch (Exception ex)
            {
                // Any error from login, download, merge or upload ends up here. It is logged and
                // shown, and the method continues below.
                TxtLog.AsynLog(LogSeverity.Error, "Google Drive Sync Error." + ex.Message);
                ShowInfo(I18N("web.SynchroWindow.fail.info"), true);
            }

            // ReminderList.Init runs after both success and failure.
            ReminderList.Init();

            // This runs on the worker thread, so re-enabling the buttons has to be queued on the
            // window's Dispatcher.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                SyncButton.IsEnabled = true;
                CancelButton.IsEnabled = true;
            }));
        }

        /// <summary>
        /// Copies in 8192-byte chunks until Read returns 0, writing only Count bytes each time. For
        /// example, 20000 bytes go out as 8192, 8192, then 3616.
        /// </summary>
        private void StreamCopy(Stream Input, Stream Output)
        {
            byte[] Buffer = new byte[8192];
            int Count = 0;
            while ((Count = Input.Read(Buffer, 0, Buffer.Length)) > 0)
            {
                Output.Write(Buffer, 0, Count);
            }
        }
        private void ShowInfo(string info)
        {
            ShowInfo(info, false);
        }

        /// <summary>
        /// Safe to call from any thread: the message is packed into a ThreadPassInfo, and its
        /// FlashInfo is queued on the UI Dispatcher at ContextIdle priority.
        /// </summary>
        private void ShowInfo(string info, bool bAllowFull)
        {
            ThreadPassInfo tInfo = new ThreadPassInfo();
            tInfo.strInfo = info;
            tInfo.bAllowFull = bAllowFull;
            tInfo.window = this;
            this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(tInfo.FlashInfo));
        }
       

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// SuppressFinalize stops the finalizer from running again after an explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
        }

        ~GoogleSync()
        {
            // The finalizer passes false, following the standard dispose pattern for calls made
            // during finalization.
            Dispose(false);
        }

    }
}
