/*
 * Runs a small always-on-top style toolbar for a desktop notes program, with a slide-out side
 * panel and a hover-driven content panel. The constructor first makes sure the note database
 * exists, then gates start-up on a stored registration code or a registry-kept trial, fetches the
 * shared services and starts the timers and a memory-watch thread. Hovering a memo button starts
 * an 0.8 s timer that opens the content panel, and leaving starts a matching timer that closes it;
 * clicks animate the side panel between widths 0 and 336. Most toolbar actions create a note or
 * open a board, then call Window_Activated to fold both panels away. Closing saves the toolbar
 * position, stops the reminder timer and clears Memory_flag so the watcher thread's loop ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Microsoft.Win32;
using com.Drareno.SqliteServer;
using com.Drareno.Resource;
using com.Drareno.Utility;
using com.Drareno.Model;
using com.Drareno.Notes.Controls;
using com.Drareno.Notes.MenuBase;

namespace com.Drareno.Notes
{
    public sealed partial class MainWin : Window, IDisposable
    {
        /// <summary>
        /// Window_Loaded and ApplyNotepadDisplay call LoadConfigModel on this provider again for
        /// every setting they read.
        /// </summary>
        ConfigProvider configProvider;

        #region Resource
        /// <summary>
        /// Its FontFamily is applied to the window in the constructor.
        /// </summary>
        libLan lan;

        /// <summary>
        /// Its checkTimer is stopped both by UnsubscribeTrim and by MainWin_Closing.
        /// </summary>
        ReminderScheduler reminderScheduler;

        MemoboardManager memoboardManager;

        TrayIconHost trayIconHost;
        #endregion

        /// <summary>
        /// Ticks every 5 minutes once started. It only forces a collection while SubscribeTrim has
        /// attached Memory_timer_Tick.
        /// </summary>
        DispatcherTimer Memory_timer = new DispatcherTimer();
        /// <summary>
        /// Loop condition for the watcher thread, which checks it once per 5 s pass. Clearing it in
        /// MainWin_Closing lets the loop end within about one sleep.
        /// </summary>
        bool Memory_flag = true;

        /// <summary>
        /// Created with default settings, so it is a foreground thread. It keeps running until
        /// Memory_flag turns false.
        /// </summary>
        Thread memoryWatcher = null;

        /// <summary>
        /// One-shot delay before the content panel opens. DoEventGridShow stops it on its first
        /// tick.
        /// </summary>
        DispatcherTimer gridShowTimer = new DispatcherTimer();
        /// <summary>
        /// One-shot delay before the content panel closes. DoEventGridUnShow stops it on its first
        /// tick.
        /// </summary>
        DispatcherTimer gridHideTimer = new DispatcherTimer();

        /// <summary>
        /// Encrypted registry subkey path under the current user. CheckTrial decrypts it with
        /// RSA().DecryptProcess each time it needs the key.
        /// </summary>
        string trialKeyPath = "<encrypted-trial-key-path>";

        /// <summary>
        /// Shrinks the side panel width from 336 to 0 over 0.3 s. The control points (0,0) and
        /// (1,0) make it start slowly and speed up toward the end.
        /// </summary>
        DoubleAnimationUsingKeyFrames daCollapse = new DoubleAnimationUsingKeyFrames()
        {
            BeginTime = TimeSpan.Parse("00:00:00"),
            KeyFrames =
            {
                new LinearDoubleKeyFrame(336, KeyTime.FromTimeSpan(TimeSpan.Parse("00:00:00"))),
                new SplineDoubleKeyFrame() { Value = 0, KeyTime = KeyTime.FromTimeSpan(TimeSpan.Parse("00:00:00.3")), KeySpline = new KeySpline() { ControlPoint1 = new Point(0, 0), ControlPoint2 = new Point(1, 0) } }
            }
        };

        /// <summary>
        /// Grows the side panel width from 0 to 336. It starts 0.1 s after BeginAnimation and lasts
        /// 0.4 s; the control points (0,0) and (0,1) make it fast at first and slow at the end.
        /// </summary>
        DoubleAnimationUsingKeyFrames daExpand = new DoubleAnimationUsingKeyFrames()
        {
            BeginTime = TimeSpan.Parse("00:00:00.1"),
            KeyFrames =
            {
                new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.Parse("00:00:00"))),
                new SplineDoubleKeyFrame() { Value = 336, KeyTime = KeyTime.FromTimeSpan(TimeSpan.Parse("00:00:00.4")), KeySpline = new KeySpline() { ControlPoint1 = new Point(0, 0), ControlPoint2 = new Point(0, 1) } }
            }
        };

        /// <summary>
        /// Closes the content panel, taking its height from 150 to 0 in 0.2 s with the same
        /// speed-up curve as daCollapse.
        /// </summary>
        DoubleAnimationUsingKeyFrames daGridUnShow = new DoubleAnimationUsingKeyFrames()
        {
            BeginTime = TimeSpan.Parse("00:00:00"),
            KeyFrames =
            {
                new LinearDoubleKeyFrame(150, KeyTime.FromTimeSpan(TimeSpan.Parse("00:00:00"))),
                new SplineDoubleKeyFrame() { Value = 0, KeyTime = KeyTime.FromTimeSpan(TimeSpan.Parse("00:00:00.2")), KeySpline = new KeySpline() { ControlPoint1 = new Point(0, 0), ControlPoint2 = new Point(1, 0) } }
            }
        };

        /// <summary>
        /// Opens the content panel from 0 to 150 in 0.2 s. The 150 matches the height of the
        /// screenshot that DoEventGridShow uses as the panel background.
        /// </summary>
        DoubleAnimationUsingKeyFrames daGridShow = new DoubleAnimationUsingKeyFrames()
        {
            BeginTime = TimeSpan.Parse("00:00:00"),
            KeyFrames =
            {
                new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.Parse("00:00:00"))),
                new SplineDoubleKeyFrame() { Value = 150, KeyTime = KeyTime.FromTimeSpan(TimeSpan.Parse("00:00:00.2")), KeySpline = new KeySpline() { ControlPoint1 = new Point(0, 0), ControlPoint2 = new Point(0, 1) } }
            }
        };

        #region Function Bar

        #region Windows Function

        /// <summary>
        /// The order matters here. The database exists before anything reads NoteTable, the licence
        /// gate runs before any service starts, and the watcher thread starts last.
        /// </summary>
        public MainWin()
        {
            // Records a first run, so a default toolbar position is stored once the gate has
            // passed.
            bool isNewDatabase = false;
            if (!Directory.Exists(AppFilePath.DBPath))
            {
                Directory.CreateDirectory(AppFilePath.DBPath);
            }
            if (!File.Exists(AppFilePath.DBPath + AppFilePath.DBName))
            {
                // Creating the table also creates the database file. Later starts skip this step
                // because the file then exists.
                NoteTable.Instance().Create();
                isNewDatabase = true;
            }

            // Loads the XAML. The this.Width and this.Height values used in the position maths
            // below come from it.
            InitializeComponent();

            RegistryKey TimerKey = null;

            // Any failure to open the machine-wide key leaves TimerKey null, and start-up falls
            // through to the trial-only branch.
            try
            {
                TimerKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion");
            }
            catch { }

            if (TimerKey != null)
            {
                string registerCode = string.Empty;
                try
                {
                    // When the value is missing, GetValue returns null and ToString throws. The
                    // catch then leaves registerCode empty, and Close is skipped on that path.
                    registerCode = TimerKey.GetValue("RegisterCode").ToString();
                    TimerKey.Close();
                }
                catch { }

                // Because of the short-circuit, CheckTrial runs only when the code check fails. A
                // code that passes MyCode.Decrypt shows no prompt and leaves the trial record
                // untouched.
                if ((string.IsNullOrEmpty("RegisterKey") || !MyCode.Decrypt(registerCode.Trim())) && !CheckTrial())
                {
                    RegisterTip button = new RegisterTip();
                    button.ShowDialog();
                    // Returning here skips the rest of the constructor. No services, timers or
                    // watcher thread are started, so configProvider and reminderScheduler stay
                    // null.
                    if (button.TrialExpired)
                    {
                        // Hidden, the window is never shown, so Window_Loaded does not run.
                        this.Visibility = Visibility.Hidden;
                        System.Windows.Application.Current.Shutdown();
                        return;
                    }
                }
            }
            else if (!CheckTrial())
            {
                RegisterTip button = new RegisterTip();
                button.ShowDialog();
                if (button.TrialExpired)
                {
                    this.Visibility = Visibility.Hidden;
                    System.Windows.Application.Current.Shutdown();
                    return;
                }
            }

            // Example of the default position: with a 1920×1080 screen and a 400×200 window, left
            // = 1920 − 400 + 50 = 1570 and top = 1080 − 200 − 25 = 855. The window overhangs the
            // right edge by 50 px.
            if (isNewDatabase)
            {
                System.Drawing.Rectangle bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                double left = bounds.Width - this.Width + 50;
                double top = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - this.Height - 25;
                NoteTable.Instance().UpdateToolbarPostion(new Position(left, top));
            }

            // The shared services are fetched only after the gate, so a shutdown above never
            // creates them.
            configProvider = ConfigProvider.GetInstance();
            lan = libLan.Instance();
            this.FontFamily = lan.FontFamily;

            trayIconHost = TrayIconHost.GetInstance();
            // Desktop notes are shown before the reminder scheduler and memoboard manager are
            // fetched.
            NoteManager.ShowDesktopNotes();
            reminderScheduler = ReminderScheduler.GetInstance();
            memoboardManager = MemoboardManager.GetInstance();
            LocalizeControls();

            // Both hover timers use the same 0.8 s delay. The mouse handlers always stop one timer
            // before starting the other, so only one is pending at a time.
            gridShowTimer.Tick += DoEventGridShow;
            gridShowTimer.Interval = TimeSpan.FromSeconds(0.8);

            gridHideTimer.Tick += DoEventGridUnShow;
            gridHideTimer.Interval = TimeSpan.FromSeconds(0.8);

            // The Tick handler is attached by SubscribeTrim before Start, so the first tick, five
            // minutes later, already collects.
            Memory_timer.Interval = TimeSpan.FromMinutes(5);
            SubscribeTrim();

            Memory_timer.Start();

            // Starts a loop that polls memory use every 5 s for the life of the window.
            memoryWatcher = new Thread(WatchMemory);
            memoryWatcher.Start();
        }

        /// <summary>
        /// Sets the localized texts of the toolbar controls
        /// </summary>
        private void LocalizeControls()
        {
            // Each helper prefixes its key with "MainWin_", so backupButton reads the text
            // "MainWin_backupButton".
            SetButtonText(backupButton, "backupButton");
            SetButtonText(showDesktopButton, "showDesktopButton");
            SetButtonText(hideDesktopButton, "hideDesktopButton");
            SetButtonText(refreshButton, "refreshButton");
            SetButtonText(homeButton, "homeButton");
            SetButtonText(supportButton, "supportButton");
            SetButtonText(forumButton, "forumButton");
            SetButtonText(feedbackButton, "feedbackButton");
            SetButtonText(shortcutButton, "shortcutButton");
            SetButtonText(aboutButton, "aboutButton");
            SetButtonText(hideButton, "hideButton");
            SetMemoButtonTitle(memoBtnNewNote, "memoBtnNewNote");
            SetMemoButtonTitle(memoBtnFindNotes, "memoBtnFindNotes");
            SetMemoButtonTitle(memoBtnPreferences, "memoBtnPreferences");
            SetMemoButtonTitle(memoBtnExit, "memoBtnExit");
            SetMemoButtonTitle(memoBtnAlarm, "memoBtnAlarm");
            SetMemoButtonTitle(memoBtnCalendar, "memoBtnCalendar");
            SetMemoButtonTitle(memoBtnTags, "memoBtnTags");
            SetMemoButtonTitle(memoBtnColors, "memoBtnColors");
            // Links use the longer prefix "MainWin_Link_", for example
            // "MainWin_Link_moreColorLink".
            SetLinkText(moreColorLink, "moreColorLink");
            SetLinkText(autoColorLink, "autoColorLink");
            // Uses the control's own Name as the key, unlike the fixed strings above.
            SetButtonText(dateButton, dateButton.Name);
            // Tab headers are keyed by "MainWin_" plus the tab's Name.
            SetTabHeader(linksTab);
            SetTabHeader(tagsTab);
            SetTabHeader(toolsTab);
        }

        private string Translate(string key)
        {
            // Passes the key through with no prefix. ShowSysBoards relies on this for keys such as
            // "RecentlyUsed".
            return libLan.I18N(key);
        }

        private void SetTabHeader(TabItem tab)
        {
            tab.Header = libLan.I18N("MainWin_" + tab.Name);
        }

        private void SetButtonText(Button button, string key)
        {
            button.Content = libLan.I18N("MainWin_" + key);
        }

        private void SetMemoButtonTitle(memoButton button, string key)
        {
            button.Title = libLan.I18N("MainWin_" + key);
            // The tooltip mirrors the translated title.
            button.ToolTip = button.Title;
        }

        private void SetLinkText(System.Windows.Documents.Hyperlink link, string key)
        {
            // Clearing first means a second call replaces the link text instead of appending to
            // it.
            link.Inlines.Clear();
            link.Inlines.Add(libLan.I18N("MainWin_Link_" + key));
        }

        /// <summary>
        /// Checks and updates the trial period stored in the registry
        /// </summary>
        /// <returns>true while the trial is still valid</returns>
        private bool CheckTrial()
        {
            RegistryKey trialKey = null;
            try
            {
                // Opened writable because the stored record is rewritten on every successful
                // check. Any failure leaves trialKey null.
                trialKey = Registry.CurrentUser.OpenSubKey(new RSA().DecryptProcess(trialKeyPath), true);
            }
            catch { }

            // The stored value is three RSA-encrypted fields joined by '@': first run time, last
            // run time and used minutes.
            string trialValue = string.Empty;
            try
            {
                // When trialKey is null, the call throws and the catch leaves trialValue empty.
                trialValue = trialKey.GetValue("TrialInfo").ToString();
            }
            catch { }

            // A missing key or an empty value skips validation. Control then reaches the end of
            // the method, which writes a fresh record.
            if (trialKey != null && !string.IsNullOrEmpty(trialValue))
            {
                string[] parts = trialValue.Split(new char[] { '@' });
                // A value that does not split into exactly three parts counts as an expired trial.
                if (parts.Length != 3)
                {
                    return false;
                }
                try
                {
                    // A decryption or parse failure in any field lands in the catch below and
                    // returns false.
                    DateTime firstRun = Convert.ToDateTime(RSA.RSADecrypt(parts[0]));
                    DateTime lastRun = Convert.ToDateTime(RSA.RSADecrypt(parts[1]));
                    double usedMinutes = Convert.ToDouble(RSA.RSADecrypt(parts[2]));
                    TimeSpan trialSpan = lastRun - firstRun;
                    TimeSpan sinceLastRun = DateTime.Now - lastRun;
                    // 28800 minutes is 20 days × 24 h × 60 min. Either limit ends the trial, and
                    // both are judged on the stored values before this run updates them.
                    if (trialSpan.TotalDays >= 20 || usedMinutes >= 28800)
                    {
                        return false;
                    }

                    // Minutes is only the minutes part of the span, not TotalMinutes. For example,
                    // lastRun 90 minutes ahead of now gives −1:30, and Minutes is −30.
                    if (sinceLastRun.Minutes < 0)
                    {
                        // The record is rewritten with lastRun set to now and firstRun set
                        // usedMinutes after now. The used-minutes count is kept as stored.
                        firstRun = DateTime.Now.AddMinutes(usedMinutes);
                        lastRun = DateTime.Now;
                        string resetValue = RSA.RSAEncrypt(firstRun.ToString()) + "@" + RSA.RSAEncrypt(lastRun.ToString()) + "@" + RSA.RSAEncrypt(usedMinutes.ToString());
                        trialKey.SetValue("TrialInfo", resetValue, RegistryValueKind.String);
                        trialKey.Close();
                        return true;
                    }

                    // Normal path: the used time is recalculated from firstRun. For example, a
                    // firstRun three days ago gives 4320 minutes, and the new totals are written
                    // for the next start.
                    usedMinutes = (DateTime.Now - firstRun).TotalMinutes;
                    lastRun = DateTime.Now;
                    string updatedValue = RSA.RSAEncrypt(firstRun.ToString()) + "@" + RSA.RSAEncrypt(lastRun.ToString()) + "@" + RSA.RSAEncrypt(usedMinutes.ToString());
                    trialKey.SetValue("TrialInfo", updatedValue, RegistryValueKind.String);
                    trialKey.Close();
                    return true;
                }
                catch
                {
                    return false;
                }
            }

            // Creates the key, or opens it if it exists, for a first run or an unreadable record.
            trialKey = Registry.CurrentUser.CreateSubKey(new RSA().DecryptProcess(trialKeyPath));
            if (trialKey == null)
            {
                return false;
            }
            // A new record has both timestamps set to now and zero used minutes.
            DateTime startTime = DateTime.Now;
            DateTime lastTime = DateTime.Now;
            double minutes = 0;
            string newValue = RSA.RSAEncrypt(startTime.ToString()) + "@" + RSA.RSAEncrypt(lastTime.ToString()) + "@" + RSA.RSAEncrypt(minutes.ToString());
            trialKey.SetValue("TrialInfo", newValue, RegistryValueKind.String);
            trialKey.Close();
            return true;
        }

        public void Dispose()
        {
            // Suppressing finalization means the finalizer will not run again after an explicit
            // Dispose.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
        }

        ~MainWin()
        {
            // The finalizer passes false, following the usual pattern for the case where managed
            // objects must not be touched.
            Dispose(false);
        }

        public void UnsubscribeTrim()
        {
            // Only the handler is detached. Memory_timer keeps ticking without doing anything, and
            // reminder checks stop as well.
            Memory_timer.Tick -= Memory_timer_Tick;
            reminderScheduler.checkTimer.Stop();
        }

        private void Memory_timer_Tick(object sender, EventArgs e)
        {
            // The second collection reclaims objects whose finalizers ran during
            // WaitForPendingFinalizers.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// Starting Memory Managment
        /// </summary>
        public void SubscribeTrim()
        {
            // Each call adds the handler again. Two calls would make each tick collect twice.
            Memory_timer.Tick += Memory_timer_Tick;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
            try
            {
                HotkeyManager.GetInstance();
                // A saved position is used only when X ≥ −50, Y ≥ 0, X + Width − 50 fits the
                // screen width and Y + Height stays below screen height − 15. These are the same
                // limits the drag handler enforces. Anything else falls back to the bottom-right
                // default.
                if (string.IsNullOrEmpty(configProvider.LoadConfigModel().ToolsPosition.ToString()) || configProvider.LoadConfigModel().ToolsPosition.X < -50 || configProvider.LoadConfigModel().ToolsPosition.Y < 0
                    || configProvider.LoadConfigModel().ToolsPosition.X + this.Width - 50 > System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width
                    || configProvider.LoadConfigModel().ToolsPosition.Y + this.Height >= System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 15)
                {
                    this.Left = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - this.Width + 50;
                    this.Top = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - this.Height - 25;
                }
                else
                {
                    this.Left = configProvider.LoadConfigModel().ToolsPosition.X;
                    this.Top = configProvider.LoadConfigModel().ToolsPosition.Y;
                }
                // Applies the stored auto-run choice each time the window loads.
                AutoStartManager.SetAutoStart(configProvider.LoadConfigModel().AutoRun);

                // The existing comment's "don't remind" box corresponds to IsShowRemind being
                // false in the config.
                ApplyNotepadDisplay();
                // The start-up tips show until their "don't remind" box is ticked.
                if (configProvider.LoadConfigModel().IsShowRemind)
                {
                    new OpenTrip().Show();
                }
            }
            catch (Exception ex)
            {
                // Any failure above is shown to the user, and loading continues.
                System.Windows.MessageBox.Show(ex.Message);
            }
            // Runs even after an exception. Passing −1 for both sizes asks Windows to trim as many
            // pages as possible from the working set.
            SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
        }
        #endregion

        #region Desktop Notes

        /// <summary>
        /// Story notepad display
        /// </summary>
        public void ApplyNotepadDisplay()
        {
            // The setting is compared case-insensitively. "left" adds the tray icon element into
            // rootGrid, "right" does nothing, and "close" hides this window; any other value
            // changes nothing.
            if (configProvider.LoadConfigModel().NotepadDisplay.ToLower().Equals("left"))
            {
                // The same tray icon instance is added every time this runs with "left".
                rootGrid.Children.Add((UIElement)TrayIconHost.GetInstance().trayIcon);
            }
            else if (configProvider.LoadConfigModel().NotepadDisplay.ToLower().Equals("right"))
            {
                return;
            }
            else if (configProvider.LoadConfigModel().NotepadDisplay.ToLower().Equals("close"))
            {
                this.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        #endregion

        #region Notes Function 

        /// <summary>
        /// Switching foreground
        /// </summary>
        private void Window_Activated()
        {

            // Panels fold away only when Activate reports that the window came to the foreground.
            if (this.Activate())
            {
                this.btnAllUse_MouseUp(null, null);
            }
        }

        private void btnAllUse_MouseUp(object sender, EventArgs e)
        {


            // The content panel is always asked to close. The side panel is toggled only when it
            // is not already at width 0.
            DoEventGridUnShow(null, null);
            if (this.sidePanel.Width != 0)
            {
                // memoButton_MouseUp collapses only at width 336. A panel caught mid-animation is
                // therefore left as it is.
                memoButton_MouseUp(null, null);
            }
        }

        private void memoButton_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only a fully open (336) or fully closed (0) panel starts an animation. Widths in the
            // middle of an animation are ignored. daCollapse shrinks the panel from 336 to 0, and
            // daExpand grows it from 0 to 336 after a 0.1 s delay.
            if (this.sidePanel.Width == 336)
            {
                // Swaps to the hide timer, so the content panel also closes 0.8 s after the side
                // panel starts folding.
                gridShowTimer.Stop();
                gridHideTimer.Start();
                // Centre alignment makes the panel shrink and grow around its middle.
                this.sidePanel.HorizontalAlignment = HorizontalAlignment.Center;
                this.sidePanel.BeginAnimation(FrameworkElement.WidthProperty, daCollapse);
            }
            else if (this.sidePanel.Width == 0)
            {
                this.sidePanel.HorizontalAlignment = HorizontalAlignment.Center;

                this.sidePanel.BeginAnimation(FrameworkElement.WidthProperty, daExpand);
            }
        }

        /// <summary>
        /// Left toolbar
        /// </summary>
        private void memobtnIcon_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Either button starts the handler. The cursor is compared before and after the drag
            // to tell a click from a move.
            if (e.LeftButton == MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed)
            {
                DoEventGridUnShow(null, null);
                NativeMethods.CursorPosition ptBefor;
                NativeMethods.GetCursorPos(out ptBefor);
                // DragMove returns when the button is released. It throws unless the left button
                // is down, so a right press lands in the empty catch and is treated as a click.
                try { DragMove(); }
                catch { }
                NativeMethods.CursorPosition ptAfter;
                NativeMethods.GetCursorPos(out ptAfter);
                // An unchanged cursor means no drag happened, so the press toggles the side panel
                // instead.
                if (ptBefor.X == ptAfter.X && ptBefor.Y == ptAfter.Y)
                {
                    memoButton_MouseUp(sender, null);
                    return;
                }
                // Clamps the window to the screen after a drag. Up to 50 px may hang off the left
                // or right edge.
                if (this.Left < -50)
                {
                    this.Left = -50;
                }
                if (this.Left + this.Width - 50 > System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width)
                {
                    this.Left = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - this.Width + 50;
                }

                if (this.Top < 0)
                {
                    // A window dragged above the top edge is moved to 5, not to 0.
                    this.Top = 5;
                }
                if (this.Top + this.Height >= System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 15)
                {
                    // Example: with a 1080 px screen and a 200 px window, a Top of 900 gives 1100
                    // ≥ 1065, so Top becomes 855.
                    this.Top = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - this.Height - 25;
                }
            }
        }

        /// <summary>
        /// Screenshot
        /// </summary>
        /// <param name="X">x start position</param>
        /// <param name="y">y start position</param>
        /// <param name="width">width</param>
        /// <param name="height">height</param>
        /// <returns>screenshot image</returns>
        public System.Windows.Media.Imaging.BitmapSource CaptureRegion(int X, int y, int width, int height)
        {
            // Captures the whole virtual screen, then copies only the requested rectangle into a
            // new 32-bit ARGB bitmap.
            System.Drawing.Bitmap orgImage = DrawingExtensions.CaptureVirtualScreen();

            System.Drawing.Rectangle clone = new System.Drawing.Rectangle(X, y, width, height);
            // The destination rectangle starts at the bitmap's origin, so the cropped area fills
            // the new image exactly.
            System.Drawing.Rectangle target = new System.Drawing.Rectangle(0, 0, clone.Width, clone.Height);
            // If the capture fails, the method returns null and the brush gets no image.
            if (orgImage != null)
            {
                System.Drawing.Bitmap cropped = new System.Drawing.Bitmap(clone.Width, clone.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(cropped))
                {
                    graphics.DrawImage(orgImage, target, clone, System.Drawing.GraphicsUnit.Pixel);
                }

                // The full-screen bitmap is released once the crop is drawn. Only the cropped copy
                // is converted to a BitmapSource.
                orgImage.Dispose();
                return DrawingExtensions.ToBitmapSource(cropped);

            }
            return null;
        }
        #endregion

        #region TreeNotes 

        /// <summary>
        /// Opens the content panel
        /// </summary>
        private void DoEventGridShow(object sender, EventArgs e)
        {
            // Stopping first makes each hover open the panel at most once.
            gridShowTimer.Stop();
            // A panel that is already open, or is still opening, is not captured or animated
            // again.
            if (this.contentGrid.Height == 0)
            {
                // Clears the old screenshot before the new capture, so the old image is not part
                // of the new capture.
                contentBrush.ClearValue(ImageBrush.ImageSourceProperty);
                // Example: with Left 1570, Top 855 and Width 400, the capture is 200×150 pixels
                // starting at x 1670, y 855.
                contentBrush.ImageSource = this.CaptureRegion(Convert.ToInt32(this.Left + 100), Convert.ToInt32(this.Top), Convert.ToInt32(this.Width - 200), 150);


                this.contentGrid.VerticalAlignment = VerticalAlignment.Bottom;

                this.contentGrid.BeginAnimation(FrameworkElement.HeightProperty, daGridShow);
            }
        }

        /// <summary>
        /// Closes the content panel
        /// </summary>
        private void DoEventGridUnShow(object sender, EventArgs e)
        {
            // Closing runs only while the height is non-zero, so repeated calls on a closed panel
            // do nothing.
            gridHideTimer.Stop();
            if (this.contentGrid.Height != 0)
            {
                this.contentGrid.VerticalAlignment = VerticalAlignment.Bottom;
                this.contentGrid.BeginAnimation(FrameworkElement.HeightProperty, daGridUnShow);
            }
        }

        private void mbtn_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is memoButton)
            {

                // The hovered button decides which tab is selected. Tags and boards are rebuilt
                // from the database on every hover.
                if (((memoButton)sender).Name.Equals("memoBtnTags"))
                {
                    ShowTags();
                    this.mainTabs.SelectedItem = this.pickerTab;
                }
                else if (((memoButton)sender).Name.Equals("memoBtnCalendar"))
                {
                    ShowBoards();
                    this.mainTabs.SelectedItem = this.notesTab;
                }
                else if (((memoButton)sender).Name.Equals("memoBtnTools"))
                {
                    this.mainTabs.SelectedItem = this.iconTab;
                }
                else if (((memoButton)sender).Name.Equals("memoBtnColors"))
                {
                    this.mainTabs.SelectedItem = this.settingsTab;
                }
            }
            // Every hover, on any element using this handler, restarts the 0.8 s open delay and
            // cancels a pending close.
            gridHideTimer.Stop();

            gridShowTimer.Start();
        }

        private void mbtn_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            gridShowTimer.Stop();

            gridHideTimer.Start();
        }

        /// <summary>
        /// Stopping both timers keeps the panel as it is while the pointer is over it.
        /// </summary>
        private void gridContent_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {

            gridHideTimer.Stop();

            gridShowTimer.Stop();

        }

        private void gridContent_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {

            // Leaving the panel schedules a close after 0.8 s unless a button hover restarts the
            // show timer first.
            gridShowTimer.Stop();

            gridHideTimer.Start();
        }

        /// <summary>
        /// Opens the memoboard of the clicked link
        /// </summary>
        public void NavigateToMemo(object sender, RoutedEventArgs e)
        {

            if (sender is System.Windows.Documents.Hyperlink)
            {
                // Each link's Tag holds a Guid string, set through NoteRecord in ShowBoards and
                // ShowSysBoards. A value that is not a Guid makes the constructor throw.
                string guid = ((System.Windows.Documents.Hyperlink)sender).Tag.ToString();
                MemoboardManager.GetInstance().ShowMemoboard(new Guid(guid));

                // The content panel closes once the board has opened.
                DoEventGridUnShow(null, null);
            }

        }

        /// <summary>
        /// Shows the note tree
        /// </summary>
        private void ShowBoards()
        {
            // The panel is cleared, so each call rebuilds the tree instead of adding to it.
            this.cascadePanel.Children.Clear();

            DataTable dt = new MemoboardServer().GetAllData();
            // Root folders are rows whose PID is the special folder ID. Only one level of
            // notes below each folder is listed.
            DataRow[] foldersForRoot = dt.Select("PID='" + PicklistServer.GetSpecialMemoID(SpecialMemoType.Folder) + "'");

            foreach (DataRow folderforRoot in foldersForRoot)
            {
                // true.Equals returns false for DBNull or any non-boolean value, so only rows
                // explicitly marked deleted are skipped.
                if (true.Equals(folderforRoot["IsDelete"]))
                {
                    continue;
                }
                Guid childFolderIDforRoot = new Guid(folderforRoot["ID"].ToString());
                string childFolderNameforRoot = folderforRoot["Caption"].ToString();
                CascadingButton cButton = new CascadingButton();
                cButton.SetParent(new NoteRecord(childFolderIDforRoot, string.Empty, childFolderNameforRoot, new CommandHandler(NavigateToMemo)));

                // Rows whose PID is this folder's ID become the folder's children.
                DataRow[] notesForFolders = dt.Select("PID='" + childFolderIDforRoot + "'");
                foreach (DataRow noteForFolders in notesForFolders)
                {
                    if (true.Equals(noteForFolders["IsDelete"]))
                    {
                        continue;
                    }
                    Guid noteIDforFolders = new Guid(noteForFolders["ID"].ToString());
                    string noteNameforFolders = noteForFolders["Caption"].ToString();
                    cButton.AddChild(new NoteRecord(noteIDforFolders, string.Empty, noteNameforFolders, new CommandHandler(NavigateToMemo)));

                }
                this.cascadePanel.Children.Add(cButton);
            }
            dt = null;
            // The fixed system boards are always added after the folders.
            ShowSysBoards();
        }

        private void ShowSysBoards()
        {
            CascadingButton cButton = new CascadingButton();
            // The parent has an empty Guid and no handler, so it acts only as an icon header.
            cButton.SetParent(new NoteRecord(Guid.Empty, @"\peopleUsedtoView.png", string.Empty, null));
            // The children point at fixed special board IDs from PicklistServer, with translated
            // captions.
            cButton.AddChild(new NoteRecord(PicklistServer.GetSpecialMemoID(SpecialMemoType.RecentlyUsed), @"\peopleUsedtoView.png", Translate("RecentlyUsed"), new CommandHandler(NavigateToMemo)));
            cButton.AddChild(new NoteRecord(PicklistServer.GetSpecialMemoID(SpecialMemoType.Tasks), string.Empty, Translate("Tasks"), new CommandHandler(NavigateToMemo)));
            cButton.AddChild(new NoteRecord(PicklistServer.GetSpecialMemoID(SpecialMemoType.Search), string.Empty, Translate("Search"), new CommandHandler(NavigateToMemo)));
            cButton.AddChild(new NoteRecord(PicklistServer.GetSpecialMemoID(SpecialMemoType.GarbageBox), string.Empty, Translate("GarbageBox"), new CommandHandler(NavigateToMemo)));
            cascadePanel.Children.Add(cButton);
        }

        private void Color_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is ekThumbnail)
            {
                // Only thumbnails of type MainColor create a note. Other thumbnail types ignore
                // the press.
                if (((ekThumbnail)sender).Type == ThumbType.MainColor)
                {
                    NoteManager.CreateNote(((ekThumbnail)sender).Color, string.Empty);

                    Window_Activated();
                }
            }
        }

        /// <summary>
        /// Click Auto Colors
        /// </summary>
        private void hplinkAuto_Click(object sender, RoutedEventArgs e)
        {
            // Creates a note in a randomly picked colour with no tag.
            NoteManager.CreateNote(NoteManager.PickRandomNoteColor(), string.Empty);
            Window_Activated();
        }

        /// <summary>
        /// Click get more colors
        /// </summary>
        private void hplinkMore_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog())
            {
                dialog.AllowFullOpen = true;

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Copies each channel from the WinForms colour into a WPF colour. All four
                    // channels are overwritten, so the default starting value does not matter.
                    System.Windows.Media.Color color = default(System.Windows.Media.Color);
                    color.A = dialog.Color.A;
                    color.B = dialog.Color.B;
                    color.G = dialog.Color.G;
                    color.R = dialog.Color.R;
                    NoteManager.CreateNote(color, string.Empty);
                }
                // Runs whether the dialog was confirmed or cancelled.
                Window_Activated();
            }
        }

        /// <summary>
        /// Open User Guide
        /// </summary>
        private void btnShowMemopadGuide_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Process.Start hands the address to the shell, which opens it in the default
                // handler.
                System.Diagnostics.Process.Start("http://sonote.drareno.vc/index.php/Help");

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }

            Window_Activated();
        }

        private void supportButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The string from GetAboutLabel is passed to Explorer as the folder for a new
                // window.
                System.Diagnostics.Process.Start("explorer.exe", "/n,/e," + TrayIconHost.GetInstance().GetAboutLabel());
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
            Window_Activated();
        }

        private void forumButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The string from GetExitLabel is started through the shell. Any failure is shown
                // in a message box.
                System.Diagnostics.Process.Start(TrayIconHost.GetInstance().GetExitLabel());
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
            Window_Activated();
        }

        private void feedbackButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The string from GetSettingsLabel is started the same way.
                System.Diagnostics.Process.Start(TrayIconHost.GetInstance().GetSettingsLabel());
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
            Window_Activated();
        }

        /// <summary>
        /// Starts the program elevated
        /// </summary>
        private void btnShowTaskCenter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                startInfo.FileName = System.AppDomain.CurrentDomain.BaseDirectory + @"\SoNote\SoNote.exe";
                startInfo.UseShellExecute = true;
                // The "runas" verb asks Windows for elevation. Declining the prompt throws, and
                // the catch shows the message.
                startInfo.Verb = "runas";
                System.Diagnostics.Process.Start(startInfo);

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
            Window_Activated();
        }

        private void aboutButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The string from GetOpenLabel is started through the shell.
                System.Diagnostics.Process.Start(TrayIconHost.GetInstance().GetOpenLabel());
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
            Window_Activated();
        }

        /// <summary>
        /// To open about
        /// </summary>
        private void btnShowAbout_Click(object sender, RoutedEventArgs e)
        {
            // The About dialog is modal, so the panels fold away only after it closes.
            About about = new About();
            about.ShowDialog();
            Window_Activated();
        }

        private void ShowTags()
        {
            // The list is loaded fresh on each call, and tagsText is cleared before the links are
            // rebuilt.
            List<TagModel> _TagModelList = TagServer.GTagModelList();
            tagsText.Inlines.Clear();

            if (_TagModelList.Count > 0)
            {
                for (int i = 0; i < _TagModelList.Count; i++)
                {
                    // Puts a thin white bar before every tag except the first. For example, three
                    // tags give: tag, bar, tag, bar, tag.
                    if (i != 0 && i != _TagModelList.Count)
                    {
                        Rectangle rectangle = new Rectangle();
                        rectangle.SnapsToDevicePixels = true;
                        rectangle.Width = 1; rectangle.Height = 8;
                        rectangle.Margin = new Thickness(10, 0, 10, 0);
                        rectangle.Fill = new SolidColorBrush(System.Windows.Media.Colors.White);
                        tagsText.Inlines.Add(rectangle);
                    }

                    System.Windows.Documents.Hyperlink Tags = new System.Windows.Documents.Hyperlink();
                    Tags.Style = this.Resources["tab_hyperlinkTag"] as System.Windows.Style;
                    Tags.Inlines.Add(_TagModelList[i].Tag);
                    // The tag's ID is kept on the link so Tags_MouseDown can tell a real tag from
                    // the placeholder.
                    Tags.Tag = _TagModelList[i].ID;
                    Tags.Click += new System.Windows.RoutedEventHandler(Tags_MouseDown);
                    tagsText.Inlines.Add(Tags);
                }
            }
            else
            {
                System.Windows.Documents.Hyperlink Tags = new System.Windows.Documents.Hyperlink();
                Tags.Style = this.Resources["tab_hyperlinkTag"] as System.Windows.Style;
                // With no tags, a placeholder link carries Tag −1. Clicking it creates an untagged
                // note.
                Tags.Inlines.Add("NoTags");
                Tags.Tag = -1;
                Tags.Click += new System.Windows.RoutedEventHandler(Tags_MouseDown);
                tagsText.Inlines.Add(Tags);
            }
            _TagModelList.Clear();
            _TagModelList = null;
        }

        private void Tags_MouseDown(object sender, RoutedEventArgs e)
        {

            // Reads back the ID and the visible link text set in ShowTags.
            int TagId = Convert.ToInt32(((System.Windows.Documents.Hyperlink)sender).Tag);
            string TagName = new System.Windows.Documents.TextRange(((System.Windows.Documents.Hyperlink)sender).ContentStart, ((System.Windows.Documents.Hyperlink)sender).ContentEnd).Text;
            // A real tag is passed to the new note by its displayed name, not by its ID.
            if (TagId != -1)
            {
                NoteManager.CreateNote(NoteManager.PickRandomNoteColor(), TagName);
            }
            else
            {
                NoteManager.CreateNote(NoteManager.PickRandomNoteColor(), string.Empty);
            }
            Window_Activated();
        }

        private void hplinkDateTime_Click(object sender, RoutedEventArgs e)
        {
            // The new note is returned, so its ContentBox can be filled with the current short
            // date and time.
            NoteManager.CreateNote(NoteManager.PickRandomNoteColor(), string.Empty).ContentBox.AppendText(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
            Window_Activated();
        }

        private void hplinkWindows_Click(object sender, RoutedEventArgs e)
        {
            DesktopNotesManager.GetInstance().ToggleNoteFooters();
            Window_Activated();
        }

        /// <summary>
        /// Hides all desktop notes
        /// </summary>
        private void hplinkCloseAll_Click(object sender, RoutedEventArgs e)
        {
            // Both the notes' visibility and the stored IsShowDesktopNotes setting change
            // together, so the choice is kept for later.
            DesktopNotesManager.GetInstance().SetNotesVisible(false);
            new ConfigServer().UpdateIsShowDesktopNotes(false);
            Window_Activated();
        }

        /// <summary>
        /// Shows all desktop notes
        /// </summary>
        private void hplinkOpenAll_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of the close-all action, setting both the notes and the stored setting to
            // visible.
            DesktopNotesManager.GetInstance().SetNotesVisible(true);
            new ConfigServer().UpdateIsShowDesktopNotes(true);
            Window_Activated();
        }

        private void hplinkFloatAll_Click(object sender, RoutedEventArgs e)
        {
            // Leaves visibility and settings as they are and only calls ActivateNotes.
            DesktopNotesManager.GetInstance().ActivateNotes();
            Window_Activated();
        }
        #endregion

        #region Create Notes
        /// <summary>
        /// To create a new notes
        /// </summary>
        private void mbtnNewNote_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Creates a note in a random colour with no tag, then folds the panels away.
            NoteManager.CreateNote(NoteManager.PickRandomNoteColor(), string.Empty);
            Window_Activated();
        }

        /// <summary>
        /// To search the notes
        /// </summary>
        private void mbtnFindNotes_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Opens the fixed Search board from PicklistServer.
            MemoboardManager.GetInstance().ShowMemoboard(PicklistServer.GetSpecialMemoID(SpecialMemoType.Search));
            Window_Activated();
        }
        #endregion

        /// <summary>
        /// To open the management options
        /// </summary>
        private void mbtnPreferences_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Preferences is modal, so the panels fold away only after it closes.
            Preferences preferences = new Preferences();
            preferences.ShowDialog();
            Window_Activated();
        }

        /// <summary>
        /// Exits the application
        /// </summary>
        private void mbtnExit_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Shutdown closes the open windows, which raises MainWin_Closing, where the toolbar
            // position is saved.
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Saves the toolbar position and stops the background work
        /// </summary>
        private void MainWin_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The current position is saved, and Window_Loaded reads it back on the next start.
            new ConfigServer().UpdateToolsPosition(new Position(this.Left, this.Top));
            // The null-conditional covers the case where the constructor returned before
            // reminderScheduler was set.
            reminderScheduler?.checkTimer.Stop();
            // Ends the watcher loop after its current 5 s sleep.
            Memory_flag = false;
        }

        #endregion

        #region Recovery of Memory

        /// <summary>
        /// Used with −1 for both sizes, both here and in Window_Loaded, to ask Windows to trim the
        /// working set.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
        public static extern int SetProcessWorkingSetSize(IntPtr process, int minSize, int maxSize);

        private void WatchMemory()
        {
            // Windows versions with major version 6 or later read the private working set through
            // a performance counter. Older ones fall back to WorkingSet64.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6)
            {
                WatchPrivateWorkingSet();
                return;
            }
            WatchWorkingSet();

        }

        private void WatchWorkingSet()
        {
            using (Process currentProcess = Process.GetCurrentProcess())
            {
                while (Memory_flag)
                {
                    // Refresh is needed each pass, or WorkingSet64 would keep returning the value
                    // read on the first pass.
                    currentProcess.Refresh();
                    // Integer division truncates, so 80.9 MB still counts as 80 and does not
                    // trigger a trim. The trim starts at 81 MB.
                    if (currentProcess.WorkingSet64 / 1024 / 1024 > 80)
                    {
                        SetProcessWorkingSetSize(currentProcess.Handle, -1, -1);
                    }
                    Thread.Sleep(5000);
                }
            }
        }

        private void WatchPrivateWorkingSet()
        {
            using (Process currentProcess = Process.GetCurrentProcess())
            {
                // The counter instance is chosen by process name. It is disposed when the loop
                // ends.
                using (PerformanceCounter ramCounter = new PerformanceCounter("Process", "Working Set - Private", currentProcess.ProcessName))
                {
                    while (Memory_flag)
                    {
                        // The counter reports bytes. Dividing twice by 1024 gives megabytes as a
                        // float, so 80.5 already exceeds the limit.
                        float mem = ramCounter.NextValue() / 1024f / 1024f;
                        if (mem > 80)
                        {
                            SetProcessWorkingSetSize(currentProcess.Handle, -1, -1);
                        }
                        // Polls every 5 s. This is also the longest delay before a cleared
                        // Memory_flag is noticed.
                        Thread.Sleep(5000);
                    }
                }
            }
        }
        #endregion
    }
}
