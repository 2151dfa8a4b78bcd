/*
 * Shows one NoteModel as a WPF desktop sticky-note window, with either a rich-text editor or an
 * ink canvas, and lets the user move, resize, pin, shrink, lock, retype and trash it. LoadModel
 * pushes the model into the controls. SyncNoteFromView copies the controls back into the same
 * model object, emptying and encrypting content when the note is locked, and most handlers call it
 * before reading or changing note state. Edits only raise IsModified; a repeating 3-second timer
 * posts SaveIfModified, which writes through NoteServer and clears the flag. A drag instead saves
 * just the position through a separate one-shot timer. Hover and activation animations fade the
 * toolbar and body, and closing unregisters the note, releases its timers and trims the working
 * set.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.IO;
using System.Diagnostics;
using com.Drareno.Utility;
using com.Drareno.Model;
using com.Drareno.SqliteServer;
using com.Drareno.Resource;

namespace com.Drareno.Notes
{
    /// <summary>
    /// 便签类
    /// </summary>
    public sealed partial class Note : Window, IDisposable
    {
        /// <summary>
        /// 是否发生改变
        /// </summary>
        public bool IsModified = false;

        public bool IsLoading = true;
        public bool onSpecial = false;

        /// <summary>
        /// Returns the model as last loaded or synced without reading the controls, so unsaved
        /// title or content edits appear in it only after SyncNoteFromView has run.
        /// </summary>
        public NoteModel NoteInfo
        {
            get { return note; }
        }

        /// <summary>
        /// 显示或隐藏工具栏
        /// </summary>
        public void ShowHideFooter(bool show)
        {
            // Both animations start from a fixed key frame, so the border jumps to 0 or 1 first.
            // Fade-in waits 0.3 s and then rises over 0.3 s; fade-out falls over 0.2 s.
            ContentBorder.BeginAnimation(OpacityProperty, show ? daFadeIn : daFadeOut);
        }

        /// <summary>
        /// One-shot delay after the mouse leaves the window: Note_MouseLeave starts it,
        /// Note_MouseEnter stops it, and its tick stops it and fades the toolbar out after 0.5 s.
        /// </summary>
        private DispatcherTimer timerNotesHover = new DispatcherTimer(DispatcherPriority.Normal);
        /// <summary>
        /// One-shot 0.5 s timer started after a drag moves the window; its tick stops it and saves
        /// only the position.
        /// </summary>
        private DispatcherTimer timerSave = new DispatcherTimer(DispatcherPriority.Normal);
        /// <summary>
        /// Repeating 3-second autosave tick. LoadModel starts it, and both LoadModel and drags
        /// pause it so a save can't run mid-load or mid-drag.
        /// </summary>
        private DispatcherTimer timerConfigHover = new DispatcherTimer(DispatcherPriority.Normal);
        /// <summary>
        /// Five-minute timer whose tick forces garbage collections; the handler is attached by
        /// StartMemoryCleanup and removed by StopMemoryCleanup.
        /// </summary>
        private DispatcherTimer timerCleanMemory = new DispatcherTimer(DispatcherPriority.Normal);

        //用来接收鼠标拖动窗体大小时的鼠标初始位置
        private Point mouseDown = new Point();

        /// <summary>
        /// Hold the same Border instances that AttachResizeHandlers wired up. GetResizeAnchor and
        /// ResizeWindow compare the event sender against them by reference to decide which edges
        /// move.
        /// </summary>
        private FrameworkElement fWestPanel;
        private FrameworkElement fNorthWestPanel;
        private FrameworkElement fNorthPanel;
        private FrameworkElement fNorthEastPanel;
        private FrameworkElement fEastPanel;
        private FrameworkElement fSouthEastPanel;
        private FrameworkElement fSouthPanel;
        private FrameworkElement fSouthWestPanel;

        /// <summary>
        /// Filled by LoadModel only when the note has a reminder, otherwise null until SetReminder
        /// runs. SaveIfModified and OnDeleteClicked read it through GetReminder.
        /// </summary>
        private ReminderModel reminder = null;

        /// <summary>
        /// The single model object for this window, handed out by NoteInfo and SyncNoteFromView and
        /// changed in place by SyncNoteFromView and the toggle handlers.
        /// </summary>
        private NoteModel note;
        /// <summary>
        /// Built by SetTansparency from the note's transparency value and played on activation
        /// changes; they stay null until SetTansparency has run.
        /// </summary>
        DoubleAnimationUsingKeyFrames daOpacityUp;
        DoubleAnimationUsingKeyFrames daOpacityDown;

        /// <summary>
        /// Toolbar fade-out from 1 to 0 over 0.2 s. Spline control points (0,0) and (1,0) make it
        /// start slowly and speed up toward the end.
        /// </summary>
        private DoubleAnimationUsingKeyFrames daFadeOut = new DoubleAnimationUsingKeyFrames
        {
            BeginTime = TimeSpan.Parse("00:00:0"),
            KeyFrames = {
                            new LinearDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.Parse("00:00:0"))),
                            new SplineDoubleKeyFrame
                            {
                                Value= 0,
                                KeyTime =KeyTime.FromTimeSpan(TimeSpan.Parse("00:00:0.2")),
                                KeySpline = new KeySpline
                                {
                                    ControlPoint1 = new Point(0,0),
                                    ControlPoint2 = new Point(1,0)
                                }
            }}
        };

        /// <summary>
        /// Toolbar fade-in from 0 to 1. It waits 0.3 s before starting, then runs 0.3 s with
        /// control points (0,0) and (0,1), so it rises fast and eases out.
        /// </summary>
        private DoubleAnimationUsingKeyFrames daFadeIn = new DoubleAnimationUsingKeyFrames
        {
            BeginTime = TimeSpan.Parse("00:00:0.3"),
            KeyFrames = {
                            new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.Parse("00:00:0"))),
                            new SplineDoubleKeyFrame
                            {
                                Value= 1,
                                KeyTime =KeyTime.FromTimeSpan(TimeSpan.Parse("00:00:0.3")),
                                KeySpline = new KeySpline
                                {
                                    ControlPoint1 = new Point(0,0),
                                    ControlPoint2 = new Point(0,1)
                                }
            }}
        };

        /// <summary>
        /// Win32 working-set call. Note_Closed passes -1 for both sizes, which asks Windows to trim
        /// as much of the process working set as it can.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
        public static extern int SetProcessWorkingSetSize(IntPtr process, int minimumWorkingSetSize, int maximumWorkingSetSize);

        /// <summary>
        /// InitializeComponent must run first, because every later step touches named XAML
        /// controls. Only the memory timer starts here; the autosave timer waits for LoadModel, and
        /// the hover and save timers start on mouse and drag events.
        /// </summary>
        public Note()
        {
            InitializeComponent();
            // Sets the document-wide line height to 3 device-independent units before any content
            // is loaded.
            ContentBox.Document.LineHeight = 3;

            timerNotesHover.Tick += new System.EventHandler(this.timerNotesHover_Tick);
            timerNotesHover.Interval = TimeSpan.FromSeconds(0.5);
            timerConfigHover.Tick += new System.EventHandler(this.timerConfigHover_Tick);
            timerConfigHover.Interval = TimeSpan.FromSeconds(3);
            timerSave.Tick += new System.EventHandler(this.timerSave_Tick);
            timerSave.Interval = TimeSpan.FromSeconds(0.5);
            // Starting the timer before StartMemoryCleanup attaches its handler is harmless,
            // because no tick can be dispatched before the constructor returns.
            timerCleanMemory.Interval = TimeSpan.FromMinutes(5);
            timerCleanMemory.Start();
            StartMemoryCleanup();

            // The toolbar starts invisible and is revealed only by the fade-in on mouse enter or
            // by ShowHideFooter.
            ContentBorder.Opacity = 0;
            InitToolTips();
            InitResizeBorders();
        }

        private void InitToolTips()
        {
            // Sets tooltips through libLan. The minimize button starts with the maximize text;
            // LoadModel, UpdateMiniView and the mini toggles rewrite it as the view changes.
            libLan.SetToolTip(HideButtonBorder, I18N.None, string.Empty);
            libLan.SetToolTip(TrashButtonBorder, I18N.None, string.Empty);
            libLan.SetToolTip(MinimizeButtonBorder, I18N.None, I18N.MaximizeWindow);
            libLan.SetToolTip(PinButtonBorder, I18N.None, string.Empty);
            libLan.SetToolTip(LockButtonBorder, I18N.None, string.Empty);
            libLan.SetToolTip(MenuButtonBorder, I18N.None, string.Empty);
        }

        private void InitResizeBorders()
        {
            // Wires all eight edge and corner borders to the shared resize handlers and keeps each
            // one for the identity checks in GetResizeAnchor and ResizeWindow.
            fWestPanel = AttachResizeHandlers(LeftEdgeBorder);
            fNorthWestPanel = AttachResizeHandlers(TopLeftCornerBorder);
            fNorthPanel = AttachResizeHandlers(TopEdgeBorder);
            fNorthEastPanel = AttachResizeHandlers(TopRightCornerBorder);
            fEastPanel = AttachResizeHandlers(RightEdgeBorder);
            fSouthEastPanel = AttachResizeHandlers(BottomRightCornerBorder);
            fSouthPanel = AttachResizeHandlers(BottomEdgeBorder);
            fSouthWestPanel = AttachResizeHandlers(BottomLeftCornerBorder);
        }

        private Border AttachResizeHandlers(Border border)
        {
            // A missing border is skipped, but it is still returned, so the matching field simply
            // holds null.
            if (border != null)
            {
                border.MouseLeftButtonDown += new MouseButtonEventHandler(ResizeBorder_MouseLeftButtonDown);
                border.MouseLeftButtonUp += new MouseButtonEventHandler(ResizeBorder_MouseLeftButtonUp);
                border.MouseMove += new MouseEventHandler(ResizeBorder_MouseMove);
            }
            return border;
        }

        /// <summary>
        ///  计算拖动窗体大小时的起始偏移
        /// </summary>
        private Point GetResizeAnchor(Point position, Border border)
        {
            // Builds the offset that ResizeWindow needs. For a left or top edge it is the
            // pointer's distance from that edge; for a right or bottom edge it is the remaining
            // distance to that edge. Example: Width 300 and a press at x=296 on the east edge give
            // anchor.X=4. Axes that the border doesn't drag stay 0.
            Point anchor = new Point(0, 0);
            if (border == fWestPanel)
            {
                anchor.X = position.X;
            }
            else if (border == fNorthWestPanel)
            {
                anchor.Y = position.Y;
                anchor.X = position.X;
            }
            else if (border == fNorthPanel)
            {
                anchor.Y = position.Y;
            }
            else if (border == fNorthEastPanel)
            {
                anchor.Y = position.Y;
                // Right side of the top-right corner: the offset is the distance from the pointer
                // to the right edge, so ResizeWindow can rebuild Width as pointer + offset.
                anchor.X = this.Width - position.X;
            }
            else if (border == fEastPanel)
            {
                anchor.X = this.Width - position.X;
            }
            else if (border == fSouthEastPanel)
            {
                anchor.X = this.Width - position.X;
                // Example: a 300×200 window pressed at (297,198) gives an anchor of (3,2).
                anchor.Y = this.Height - position.Y;
            }
            else if (border == fSouthPanel)
            {
                anchor.Y = this.Height - position.Y;
            }
            else if (border == fSouthWestPanel)
            {
                anchor.Y = this.Height - position.Y;
                anchor.X = position.X;
            }
            return anchor;
        }

        /// <summary>
        ///  根据鼠标位置调整窗体大小
        /// </summary>
        private void ResizeWindow(Point position, Border border)
        {
            // Left and top edges take the pointer's move since the anchor and apply it to size and
            // position in opposite directions, so the far edge stays put. Right and bottom edges
            // set the size directly to pointer + anchor. Example: east anchor 4 and pointer at 346
            // give Width 350. West anchor 3 and pointer at -17 give a delta of -20, so Width grows
            // by 20 and Left drops by 20.
            try
            {
                if (border == fWestPanel)
                {
                    // The pointer position is relative to the window, which has just moved, so the
                    // next MouseMove measures only the new movement from the same anchor and the
                    // deltas don't pile up.
                    this.Width -= position.X - mouseDown.X;
                    this.Left += position.X - mouseDown.X;
                }
                else if (border == fNorthWestPanel)
                {
                    this.Width -= position.X - mouseDown.X;
                    this.Left += position.X - mouseDown.X;
                    this.Height -= position.Y - mouseDown.Y;
                    this.Top += position.Y - mouseDown.Y;
                }
                else if (border == fNorthPanel)
                {
                    this.Height -= position.Y - mouseDown.Y;
                    this.Top += position.Y - mouseDown.Y;
                }
                else if (border == fNorthEastPanel)
                {
                    this.Width = position.X + mouseDown.X;
                    this.Height -= position.Y - mouseDown.Y;
                    this.Top += position.Y - mouseDown.Y;
                }
                else if (border == fEastPanel)
                {
                    this.Width = position.X + mouseDown.X;
                }
                else if (border == fSouthEastPanel)
                {
                    this.Width = position.X + mouseDown.X;
                    this.Height = position.Y + mouseDown.Y;
                }
                else if (border == fSouthPanel)
                {
                    this.Height = position.Y + mouseDown.Y;
                }
                else if (border == fSouthWestPanel)
                {
                    this.Width -= position.X - mouseDown.X;
                    this.Left += position.X - mouseDown.X;
                    this.Height = position.Y + mouseDown.Y;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        ///  该便签对应的提醒
        /// </summary>
        /// <returns></returns>
        public ReminderModel GetReminder()
        {
            return reminder;
        }

        /// <summary>
        ///  保存该便签对应的提醒
        /// </summary>
        /// <param name="value"></param>
        public void SetReminder(ReminderModel value)
        {
            reminder = value;
        }

        /// <summary>
        ///  返回 便签
        /// </summary>
        /// <returns></returns>
        public NoteModel SyncNoteFromView()
        {
            // Before the window has loaded, the model is returned as it is. Afterward, each call
            // overwrites title, content, Rtf, position and size from the live controls.
            if (this.IsLoaded)
            {
                note.Title = TitleBox.Text;
                note.TitleFormat.Update(TitleBox);
                // Plain text is kept only for unlocked rich-text notes; a locked note's Content is
                // then emptied so its readable text is not stored.
                if (note.NoteType.Index == 1
                    && !note.IsLock)
                {
                    note.Content = new TextRange(ContentBox.Document.ContentStart, ContentBox.Document.ContentEnd).Text;
                }
                if (note.IsLock)
                {
                    note.Content = string.Empty;
                }

                // Rtf holds base64 data of one kind or the other: a XamlPackage for type 1, or
                // serialized ink strokes for type 2.
                if (note.NoteType.Index == 1)
                {
                    note.Rtf = SaveRtf();
                }
                else if (note.NoteType.Index == 2)
                {
                    note.Rtf = SaveInk();
                }
                // Each non-empty Content or Rtf value is DES-encrypted with the key from
                // UserServer, but only when the note is locked and a password exists. Rtf is
                // rebuilt from the view on every call, so each sync encrypts freshly captured
                // data.
                if (note.IsLock && new UserServer().HasPassword())
                {

                    if (!string.IsNullOrEmpty(note.Content))
                    {
                        note.Content = DES.EncryptDES(note.Content, new UserServer().GetDESPassword());
                    }
                    if (!string.IsNullOrEmpty(note.Rtf))
                    {
                        note.Rtf = DES.EncryptDES(note.Rtf, new UserServer().GetDESPassword());
                    }
                }
                // Position and Size are replaced with new objects holding the window's current
                // bounds, in device-independent units.
                note.Position = new Position(this.Left, this.Top);
                note.Size = new Position(this.Width, this.Height);
            }
            return note;
        }

        /// <summary>
        /// 设置便签
        /// </summary>
        /// <param name="value"></param>
        public void LoadModel(NoteModel value)
        {
            // The model is stored before the null check, so passing null clears the current model
            // and leaves the controls untouched.
            note = value;
            if (note != null)
            {
                // The autosave is paused so a tick can't save a half-loaded view; it restarts at
                // the end of this method.
                if (timerConfigHover.IsEnabled)
                {
                    timerConfigHover.Stop();
                }

                // Setting the title raises tbTitle_TextChanged, which sets IsModified with no
                // loaded check. That is why the flag is cleared again further down.
                TitleBox.Text = note.Title;

                //设置笔记的内容格式
                if (note.NoteType.Index == 1)
                {
                    // Type 1 loads a rich-text package into the editor; empty Rtf leaves the
                    // editor as it is. The ink canvas is hidden, and the type button offers a
                    // switch to handwriting.
                    LoadRtf(note.Rtf);
                    ContentBox.Visibility = Visibility.Visible;
                    InkBox.Visibility = Visibility.Collapsed;
                    TypeIcon.Source = new BitmapImage(new Uri("Resource/Image/Operation/ContentFromat_RtfText.png", UriKind.Relative));
                    libLan.SetToolTip(TypeButtonBorder, I18N.None, I18N.SwitchToHandScript);
                }
                else if (note.NoteType.Index == 2)
                {
                    // Type 2 decodes the same Rtf field as ink strokes and shows the canvas in
                    // place of the editor.
                    LoadInk(note.Rtf);
                    InkBox.Visibility = Visibility.Visible;
                    ContentBox.Visibility = Visibility.Collapsed;
                    TypeIcon.Source = new BitmapImage(new Uri("Resource/Image/Operation/ContentFromat_HandWriting.png", UriKind.Relative));
                    libLan.SetToolTip(TypeButtonBorder, I18N.None, I18N.SwitchToRtfText);
                }

                // The window first takes the stored bounds; the checks below then pull it back
                // onto the primary screen, judged by the stored values.
                this.Left = note.Position.X;
                this.Top = note.Position.Y;
                this.Width = note.Size.X;
                this.Height = note.Size.Y;
                this.Topmost = note.IsTopmost;

                if (note.Position.X < 0)
                    this.Left = 5;

                // Example: on a 1920-wide screen, X=1800 and width 300 reach 2100, so Left becomes
                // 1920-300-5=1615.
                if (note.Position.X + note.Size.X > System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width)
                    this.Left = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - note.Size.X - 5;

                if (note.Position.Y < 0)
                    this.Top = 5;

                // The bottom check keeps a 15-unit margin. Example: on a 1080-high screen, Y=900
                // and height 200 reach 1100 ≥ 1065, so Top becomes 1080-200-5=875.
                if (note.Position.Y + note.Size.Y >= System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 15)
                    this.Top = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - note.Size.Y - 5;

                //置顶
                if (this.Topmost)
                {
                    PinIcon.Source = new BitmapImage(new Uri("Resource/Image/Operation/Topmost.png", UriKind.Relative));
                }
                //迷你
                if (note.IsMini)
                {
                    // A mini note collapses the expanded grid, and UpdateMiniView applies the
                    // note's colours and tooltip to the mini view.
                    MiniGrid.Visibility = Visibility.Visible;
                    ExpandedGrid.Visibility = Visibility.Collapsed;
                    MinimizeIcon.Source = new BitmapImage(new Uri("Resource/Image/Operation/MaximizeWindow.png", UriKind.Relative));
                    libLan.SetToolTip(MinimizeButtonBorder, I18N.None, I18N.MaximizeWindow);

                    UpdateMiniView();
                }
                //锁定
                if (note.IsLock)
                {
                    // A locked note hides its tools and is always shown in the mini view, whatever
                    // its IsMini flag says.
                    UnlockedIconPanel.Visibility = Visibility.Collapsed;
                    LockedIconPanel.Visibility = Visibility.Visible;
                    ToolPanel.Visibility = Visibility.Collapsed;
                    LockIcon.Source = new BitmapImage(new Uri("Resource/Image/Operation/Lock.png", UriKind.Relative));
                    libLan.SetToolTip(LockButtonBorder, I18N.None, I18N.UnLock);

                    UpdateMiniView();
                }
                else
                {
                    UnlockedIconPanel.Visibility = Visibility.Visible;
                    LockedIconPanel.Visibility = Visibility.Collapsed;
                    LockIcon.Source = new BitmapImage(new Uri("Resource/Image/Operation/UnLock.png", UriKind.Relative));
                    libLan.SetToolTip(LockButtonBorder, I18N.None, string.Empty);

                }
                //闹钟
                if (note.HasReminder)
                {
                    // The reminder is fetched by note ID only when the model says one exists;
                    // otherwise the field keeps its earlier value.
                    reminder = new ReminderServer().GReminderModel(note.ID);
                    ReminderPanel.Visibility = Visibility.Visible;
                }

                if (!string.IsNullOrEmpty(note.TitleFormat.ToString()))
                {
                    note.TitleFormat.SetStyle(TitleBox);
                }

                TiltTransform.Angle = note.Tilt;
                // SetTansparency calls SyncNoteFromView, so on a loaded window this writes the
                // just-populated controls back into the model before the transparency is read.
                SetTansparency();

                BodyBorder.Background = new SolidColorBrush(note.Color.ToColor());
                NoteProfile s;
                if (!note.Style.Equals("None"))
                {
                    s = NoteProfileLoader.LoadProfile(note.Style);
                    ApplyStyle(s);
                }


                // Clears the modifications raised by filling the controls, so loading alone never
                // triggers a save.
                IsModified = false;

                if (!timerConfigHover.IsEnabled)
                {
                    timerConfigHover.Start();
                }
            }
        }

        private void UpdateMiniView()
        {
            // Shared by load, mini toggle and lock. It tints the mini brushes with lighter and
            // darker shades of the note colour, shows the title as a tooltip and collapses the
            // expanded panels.
            MiniGrid.ToolTip = TitleBox.Text;
            LightBrush.Color = note.Color.GetLightColor();
            DarkBrush1.Color = note.Color.GetDarkColor();
            DarkBrush2.Color = note.Color.GetDarkColor();
            DarkBrush3.Color = note.Color.GetDarkColor();
            DarkBrush4.Color = note.Color.GetDarkColor();
            DarkBrush5.Color = note.Color.GetDarkColor();

            MinimizeIcon.Source = new BitmapImage(new Uri("Resource/Image/Operation/MaximizeWindow.png", UriKind.Relative));
            libLan.SetToolTip(MinimizeButtonBorder, I18N.None, I18N.MaximizeWindow);

            ExpandedGrid.Visibility = Visibility.Collapsed;
            MiniGrid.Visibility = Visibility.Visible;
            ExpandedPanel.Visibility = Visibility.Collapsed;
            MiniPanel.Visibility = Visibility.Collapsed;
            MiniPanel.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        ///  设置便签样式
        /// </summary>
        /// <param name="value"></param>
        public void ApplyStyle(NoteProfile value)
        {
           
        }
        /// <summary>
        ///  返回编辑框的格式
        /// </summary>
        /// <returns></returns>
        public string SaveRtf()
        {
            // Saves the whole document as a XamlPackage, which also carries images inserted with
            // InsertImage, and returns it as base64 for NoteModel.Rtf.
            MemoryStream ms = new MemoryStream();
            TextRange textRange = new TextRange(ContentBox.Document.ContentStart, ContentBox.Document.ContentEnd);
            textRange.Save(ms, System.Windows.DataFormats.XamlPackage);
            return Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>
        ///  设置编辑框 格式
        /// </summary>
        /// <param name="value"></param>
        public void LoadRtf(string value)
        {
            // Empty input leaves the current document in place. Otherwise the package replaces the
            // whole document, and invalid base64 throws a FormatException to the caller.
            if (string.IsNullOrEmpty(value))
                return;

            MemoryStream ms = new MemoryStream(Convert.FromBase64String(value));
            TextRange textRange = new TextRange(ContentBox.Document.ContentStart, ContentBox.Document.ContentEnd);
            textRange.Load(ms, System.Windows.DataFormats.XamlPackage);
            ms.Close();
            ms = null;
        }

        /// <summary>
        ///  返回鼠标涂写的内容
        /// </summary>
        /// <returns></returns>
        public string SaveInk()
        {
            // Writes the stroke collection in its serialized ink format and returns it
            // base64-encoded for NoteModel.Rtf.
            MemoryStream ms = new MemoryStream();
            InkBox.Strokes.Save(ms);
            return Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>
        ///  设置涂鸦遍历笔触
        /// </summary>
        /// <param name="value"></param>
        public void LoadInk(string value)
        {
            // Replaces the whole stroke collection; empty input keeps the strokes already on the
            // canvas.
            if (string.IsNullOrEmpty(value))
                return;

            MemoryStream ms = new MemoryStream(Convert.FromBase64String(value));
            InkBox.Strokes = new StrokeCollection(ms);
            ms.Close();
            ms = null;
        }

        /// <summary>
        ///  添加图片
        /// </summary>
        public void InsertImage()
        {
            string filePath = string.Empty;
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            // The filter string comes from libLan under the key "ImageFilter"; one file at most
            // can be picked.
            openFileDialog.Filter = libLan.I18N("ImageFilter");
            openFileDialog.FilterIndex = 0;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = false;
            if (openFileDialog.ShowDialog() == true)
            {
                filePath = openFileDialog.FileName;
                System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                BitmapImage bitmapImage = new BitmapImage();
                image.IsEnabled = true;
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri(filePath, UriKind.Absolute);
                bitmapImage.EndInit();
                image.Source = bitmapImage;
                // An image larger than the window in either dimension is boxed to 90% of the
                // window height and 95% of its width, and Uniform keeps its aspect ratio. Example:
                // a 400×300 window gives a 285-wide, 360-high box.
                if (bitmapImage.Height > this.Height || bitmapImage.Width > this.Width)
                {
                    image.Height = this.Height * 0.9;
                    image.Width = this.Width * 0.95;
                }
                image.Stretch = Stretch.Uniform;
                // The constructor inserts the container at the selection start, so the image
                // appears at the caret without further calls.
                new InlineUIContainer(image, ContentBox.Selection.Start);
                IsModified = true;
            }
        }

        /// <summary>
        ///  设置便签颜色的透明度
        /// </summary>
        public void SetTansparency()
        {
            // Example: a transparency value of "0.6" gives an up animation of 0.6→1 over 0.3 s on
            // activation and a down animation of 1→0.6 over 0.2 s on deactivation.
            double DestOpa = double.Parse(SyncNoteFromView().Tansparency.Value);

            daOpacityUp = new DoubleAnimationUsingKeyFrames
            {
                BeginTime = TimeSpan.Parse("00:00:0"),
                KeyFrames = {
                                new LinearDoubleKeyFrame(DestOpa, KeyTime.FromTimeSpan(TimeSpan.Parse("00:00:0"))),
                                new SplineDoubleKeyFrame
                                {
                                    Value= 1,
                                    KeyTime =KeyTime.FromTimeSpan(TimeSpan.Parse("00:00:0.3")),
                                    KeySpline = new KeySpline
                                    {
                                        ControlPoint1 = new Point(0,0),
                                        ControlPoint2 = new Point(0,1)
                                    }
                }}
            };

            daOpacityDown = new DoubleAnimationUsingKeyFrames
            {
                BeginTime = TimeSpan.Parse("00:00:0"),
                KeyFrames = {
                                new LinearDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.Parse("00:00:0"))),
                                new SplineDoubleKeyFrame
                                {
                                    Value= DestOpa,
                                    KeyTime =KeyTime.FromTimeSpan(TimeSpan.Parse("00:00:0.2")),
                                    KeySpline = new KeySpline
                                    {
                                        ControlPoint1 = new Point(0,0),
                                        ControlPoint2 = new Point(1,0)
                                    }
                }}
            };
        }

        private void timerNotesHover_Tick(object sender, EventArgs e)
        {

            // Stopping first makes this a one-shot delay, so the toolbar fades out once, 0.5 s
            // after the mouse leaves.
            timerNotesHover.Stop();
            ContentBorder.BeginAnimation(OpacityProperty, daFadeOut);
        }

        private void Note_MouseEnter(object sender, MouseEventArgs e)
        {
            // Re-entering within 0.5 s cancels the pending fade-out. The fade-in is skipped when
            // the toolbar is already fully opaque.
            timerNotesHover.Stop();

            if (ContentBorder.Opacity != 1)
            {
                ContentBorder.BeginAnimation(OpacityProperty, daFadeIn);
            }

        }

        private void Note_MouseLeave(object sender, MouseEventArgs e)
        {
            if (timerNotesHover != null)
            {
                // Starts the one-shot 0.5 s countdown to the toolbar fade-out.
                timerNotesHover.Start();
            }

        }

        private void Note_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //拖拽区

            if (timerConfigHover.IsEnabled)
            {
                // DragMove blocks until the button is released, so autosave is paused for the
                // whole drag and resumed at the end.
                timerConfigHover.Stop();
            }

            double left = this.Left;
            double top = this.Top;
            // Resizing is disabled while dragging and restored right after DragMove returns.
            this.ResizeMode = ResizeMode.NoResize;
            DragMove();
            this.ResizeMode = ResizeMode.CanResize;
            // After the drop, the window is pulled back inside the primary screen. Example:
            // Top=-10 becomes 15, and on a 1080-high screen Top=950 with height 200 becomes 875.
            if (this.Left <= 0)
            {
                this.Left = 5;
            }
            if (this.Left + this.Width > System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width)
            {
                this.Left = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - this.Width - 5;
            }
            if (this.Top <= 0)
            {
                this.Top = 15;
            }
            if (this.Top + this.Height > System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height)
            {
                this.Top = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - this.Height - 5;
            }
            //位置改变时 后台更新位置
            if (left != Left || top != Top)
            {
                note.Position.X = this.Left;
                note.Position.Y = this.Top;
                timerSave.Start();
            }
            
            if (!timerConfigHover.IsEnabled)
            {
                timerConfigHover.Start();
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Size changes made while LoadModel sets up the window don't count as edits.
            if (this.IsLoaded)
            {
                this.IsModified = true;
            }

        }

        private void Note_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Note_Activated(object sender, EventArgs e)
        {

            // On activation, the body animates from the stored transparency up to fully opaque.
            ContentGrid.BeginAnimation(OpacityProperty, daOpacityUp);
        }

        private void Note_Deactivated(object sender, EventArgs e)
        {
            // Focus goes back to the editor before the body fades to the stored transparency.
            ContentBox.Focus();
            ContentGrid.BeginAnimation(OpacityProperty, daOpacityDown);
        }

        private void timerSave_Tick(object sender, EventArgs e)
        {
            // One-shot save after a drag that writes only the ID and position, not the full note.
            timerSave.Stop();
            new NoteServer().UpdatePosition(note.ID, note.Position);
        }

        private void timerConfigHover_Tick(object sender, EventArgs e)
        {
            // Posts the save to the dispatcher queue instead of running it inside the tick.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(SaveIfModified));
        }

        /// <summary>
        ///  便签有改动时保存到数据库
        /// </summary>
        private void SaveIfModified()
        {
            // Does nothing unless some handler has set IsModified. A full note update runs, plus
            // the reminder when the note has one, and the flag is cleared after the writes.
            if (IsModified)
            {
                if (SyncNoteFromView().HasReminder)
                {
                    new NoteServer().Update(SyncNoteFromView());
                    new ReminderServer().SaveDatatoDb(GetReminder());
                }
                else
                {
                    new NoteServer().Update(SyncNoteFromView());
                }
                // When the memoboard window currently shows a special memo, that view's entry for
                // this note is refreshed too.
                if (MemoboardManager.GetInstance().memoboardWindow != null
                    && MemoboardManager.GetInstance().memoboardWindow.GetCurrentMemoboard() != null
                    && PicklistServer.IsSpecialMemoId(MemoboardManager.GetInstance().memoboardWindow.GetCurrentMemoboard().ID))
                {
                    NoteManager.RefreshNoteView(SyncNoteFromView().ID);
                }
                IsModified = false;
            }
        }

        private void Operation_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ContextMenuLauncher.ShowContextMenu<Note>(this, sender, PlacementMode.Relative, MenuKind.Note);
        }

        private void tbTitle_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Unlike the content handler, this one has no loaded check, so it also fires while
            // LoadModel sets the title.
            this.IsModified = true;
        }

        private void tbContent_TextChanged(object sender, TextChangedEventArgs e)
        {

            // Content changes raised while the document is still loading are ignored.
            if (this.IsLoaded)
            {
                this.IsModified = true;
            }

        }

        private void tbTitle_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsLoaded)
            {
                this.IsModified = true;
            }

        }
        private void HideNote_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // Hiding saves the note right away, outside the IsModified autosave path.
            this.Visibility = Visibility.Collapsed;
            SyncNoteFromView().IsHidden = true;
            new NoteServer().Update(SyncNoteFromView());

        }

        /// <summary>
        /// 删除
        /// </summary>
        public void OnDeleteClicked(object sender, MouseButtonEventArgs e)
        {
            // Any reminder is deleted by note ID and the flag cleared before the note is moved
            // into the trash memo through its PID; the note is saved before the window closes.
            if (SyncNoteFromView().HasReminder)
            {
                SyncNoteFromView().HasReminder = false;
                new ReminderServer().Delete(GetReminder().NoteID);
            }
            SyncNoteFromView().IsTrash = true;
            SyncNoteFromView().PID = PicklistServer.GetSpecialMemoID(SpecialMemoType.Trash);
            new NoteServer().Update(SyncNoteFromView());
            this.Close();

        }

        /// <summary>
        /// 设置迷你便签
        /// </summary>
        /// <param name="isMini">迷你</param>
        public void SetMiniMode(bool isMini)
        {
            // Turning mini on applies UpdateMiniView only when the note is not already mini.
            // Expanding a locked note returns early, so IsModified is left unchanged in that case.
            if (isMini)
            {
                if (!SyncNoteFromView().IsMini)
                {
                    SyncNoteFromView().IsMini = true;
                    UpdateMiniView();
                }

            }
            else
            {
                if (SyncNoteFromView().IsMini)
                {
                    if (SyncNoteFromView().IsLock)
                    {
                        return;
                    }
                    SyncNoteFromView().IsMini = false;
                    ExpandedPanel.Visibility = Visibility.Visible;
                    MinimizeIcon.Source = new BitmapImage(new Uri("Resource/Image/Operation/MinimalWindow.png", UriKind.Relative));
                    libLan.SetToolTip(MinimizeButtonBorder, I18N.None, I18N.MinimalWindow);
                    ExpandedGrid.Visibility = Visibility.Visible;
                    MiniGrid.Visibility = Visibility.Collapsed;
                }
            }
            this.IsModified = true;

        }

        /// <summary>
        ///  迷你便签
        /// </summary>
        public void OnToggleMiniClicked(object sender, MouseButtonEventArgs e)
        {
            // Toggles between the mini and expanded views; Ctrl+O calls it with null arguments. A
            // locked note can't be expanded and returns before IsModified is set.
            if (!SyncNoteFromView().IsMini)
            {
                SyncNoteFromView().IsMini = true;
                UpdateMiniView();
            }
            else
            {
                if (SyncNoteFromView().IsLock)
                {
                    return;
                }
                SyncNoteFromView().IsMini = false;
                ExpandedPanel.Visibility = Visibility.Visible;
                MiniPanel.Visibility = Visibility.Visible;
                MinimizeIcon.Source = new BitmapImage(new Uri("Resource/Image/Operation/MinimalWindow.png", UriKind.Relative));
                libLan.SetToolTip(MinimizeButtonBorder, I18N.None, I18N.MinimalWindow);
                ExpandedGrid.Visibility = Visibility.Visible;
                MiniGrid.Visibility = Visibility.Collapsed;
                MiniPanel.Visibility = Visibility.Visible;
            }
            this.IsModified = true;
        }

        /// <summary>
        ///  置顶
        /// </summary>
        private void Topmost_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Flips the model's topmost flag and mirrors it on the window and pin icon; Ctrl+Q
            // calls this with null arguments.
            SyncNoteFromView().IsTopmost = !SyncNoteFromView().IsTopmost;
            this.Topmost = SyncNoteFromView().IsTopmost;
            if (this.Topmost)
            {
                PinIcon.Source = new BitmapImage(new Uri("Resource/Image/Operation/Topmost.png", UriKind.Relative));
            }
            else
            {
                PinIcon.Source = new BitmapImage(new Uri("Resource/Image/Operation/Untopmost.png", UriKind.Relative));
            }
            this.IsModified = true;
        }

        /// <summary>
        /// 锁定
        /// </summary>
        public void OnLockClicked(object sender, MouseButtonEventArgs e)
        {
            // Three cases: a locked note in mini view asks for the password, a locked note that is
            // expanded is folded back into the locked mini view, and an unlocked note becomes
            // locked.
            if (SyncNoteFromView().IsLock)
            {
                if (MiniGrid.Visibility == Visibility.Visible)
                {
                    UnlockNote unlockDialog = new UnlockNote(this);
                    DesktopNotesManager.GetInstance().CenterWindowOnNote(this, unlockDialog);
                    // On success the note expands with its tools. Unlock clears IsLock. LockAgain
                    // shows the content but keeps IsLock true, so later syncs still empty Content
                    // and encrypt Rtf.
                    if (unlockDialog.DialogResult.Value)
                    {
                        ExpandedPanel.Visibility = Visibility.Visible;
                        MiniGrid.Visibility = Visibility.Collapsed;
                        ExpandedGrid.Visibility = Visibility.Visible;
                        ToolPanel.Visibility = Visibility.Visible;
                        MiniPanel.Visibility = Visibility.Visible;

                        if (unlockDialog.GetSelectedMode() == PasswordMode.Unlock)
                        {
                            UnlockedIconPanel.Visibility = Visibility.Visible;
                            LockedIconPanel.Visibility = Visibility.Collapsed;
                            LockIcon.Source = new BitmapImage(new Uri("Resource/Image/Operation/UnLock.png", UriKind.Relative));
                            libLan.SetToolTip(LockButtonBorder, I18N.None, string.Empty);
                            SyncNoteFromView().IsLock = false;


                        }
                        else if (unlockDialog.GetSelectedMode() == PasswordMode.LockAgain)
                        {

                            LockIcon.Source = new BitmapImage(new Uri("Resource/Image/Operation/UnLock.png", UriKind.Relative));
                            libLan.SetToolTip(LockButtonBorder, I18N.None, string.Empty);
                            SyncNoteFromView().IsLock = true;
                        }
                    }
                }
                else
                {
                    // A locked note that is already expanded is folded back into the locked mini
                    // view without a password prompt.
                    UnlockedIconPanel.Visibility = Visibility.Collapsed;
                    LockedIconPanel.Visibility = Visibility.Visible;
                    ToolPanel.Visibility = Visibility.Collapsed;
                    LockIcon.Source = new BitmapImage(new Uri("Resource/Image/Operation/Lock.png", UriKind.Relative));
                    libLan.SetToolTip(LockButtonBorder, I18N.None, I18N.UnLock);
                    UpdateMiniView();
                    SyncNoteFromView().IsLock = true;
                }
            }
            else
            {
                // Locking hides the tools and switches to the mini view; later syncs then store
                // the content emptied and encrypted.
                UnlockedIconPanel.Visibility = Visibility.Collapsed;
                LockedIconPanel.Visibility = Visibility.Visible;
                ToolPanel.Visibility = Visibility.Collapsed;
                LockIcon.Source = new BitmapImage(new Uri("Resource/Image/Operation/Lock.png", UriKind.Relative));
                UpdateMiniView();
                SyncNoteFromView().IsLock = true;
            }
            this.IsModified = true;
        }

        /// <summary>
        /// 转化笔记的内容格式
        /// </summary>
        private void ConvertContentFormat_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the visible control and NoteType change; nothing is converted. The next sync
            // overwrites Rtf with data from the newly visible control, either a XamlPackage or ink
            // strokes.
            if (note.NoteType.Index == 1)
            {
                ContentBox.Visibility = Visibility.Collapsed;
                InkBox.Visibility = Visibility.Visible;
                TypeIcon.Source = new BitmapImage(new Uri("Resource/Image/Operation/ContentFromat_HandWriting.png", UriKind.Relative));
                note.NoteType = PicklistServer.GPicklistModel(2, I18N.Common, I18N.PicklistNoteType);
                libLan.SetToolTip(TypeButtonBorder, I18N.None, I18N.SwitchToRtfText);
                this.IsModified = true;
            }
            else if (note.NoteType.Index == 2)
            {
                InkBox.Visibility = Visibility.Collapsed;
                ContentBox.Visibility = Visibility.Visible;
                TypeIcon.Source = new BitmapImage(new Uri("Resource/Image/Operation/ContentFromat_RtfText.png", UriKind.Relative));
                note.NoteType = PicklistServer.GPicklistModel(1, I18N.Common, I18N.PicklistNoteType);
                libLan.SetToolTip(TypeButtonBorder, I18N.None, I18N.SwitchToHandScript);
                this.IsModified = true;
            }
        }

        private void tbContent_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Right-clicks in the editor, title and ink canvas open different menu kinds at the
            // mouse point, each anchored to ExpandedGrid.
            ContextMenuLauncher.ShowContextMenu<Note>(this, ExpandedGrid, PlacementMode.MousePoint, MenuKind.Editor);
        }

        private void tbTitle_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ContextMenuLauncher.ShowContextMenu<Note>(this, ExpandedGrid, PlacementMode.MousePoint, MenuKind.Title);
        }

        private void InkBox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ContextMenuLauncher.ShowContextMenu<Note>(this, ExpandedGrid, PlacementMode.MousePoint, MenuKind.Ink);
        }

        /// <summary>
        ///  便签窗口的快捷键
        /// </summary>
        private void Note_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Alt combinations arrive as Key.System, so the real key is taken from SystemKey. Each
            // shortcut needs its exact modifier set.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            ModifierKeys modifiers = e.KeyboardDevice.Modifiers;
            if (key == Key.F2 && modifiers == ModifierKeys.None)
            {
                TitleBox.Focus();
                e.Handled = true;
                return;
            }
            if (key == Key.R && modifiers == ModifierKeys.Control)
            {
                DesktopNotesManager.GetInstance().ShowReminderSetting(this);
                e.Handled = true;
                return;
            }
            if (key == Key.E && modifiers == ModifierKeys.Control)
            {
                // Sizing to content and switching straight back to manual fits the height to the
                // content once and leaves later resizing to the user.
                SizeToContent = SizeToContent.Height;
                SizeToContent = SizeToContent.Manual;
                IsModified = true;
                e.Handled = true;
                return;
            }
            if (key == Key.T && modifiers == ModifierKeys.Control)
            {
                // The note is stored in the static SharedHolder slot before the AssignTags window
                // is created and centred on it.
                SharedHolder<Note>.Instance = this;
                DesktopNotesManager.GetInstance().CenterWindowOnNote(this, new AssignTags());
                e.Handled = true;
                return;
            }
            if (key == Key.Q && modifiers == ModifierKeys.Control)
            {
                Topmost_MouseLeftButtonDown(null, null);
                e.Handled = true;
                return;
            }
            if (key == Key.O && modifiers == ModifierKeys.Control)
            {
                OnToggleMiniClicked(null, null);
                e.Handled = true;
                return;
            }
            if (key == Key.L && modifiers == ModifierKeys.Control)
            {
                // Ctrl+L sends the note to the trash the same way as the delete button.
                OnDeleteClicked(null, null);
                e.Handled = true;
                return;
            }
            if (key == Key.P && modifiers == ModifierKeys.Control)
            {
                // Ctrl+P is marked handled with no action, so it goes no further.
                e.Handled = true;
            }
        }

        /// <summary>
        ///  编辑框的快捷键
        /// </summary>
        private void tbContent_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            ModifierKeys modifiers = e.KeyboardDevice.Modifiers;
            // Editor shortcuts: Ctrl+Shift+P inserts an image and Ctrl+D types the current short
            // date and time at the caret. Neither marks the key handled.
            if (key == Key.P && modifiers == (ModifierKeys.Control | ModifierKeys.Shift))
            {
                InsertImage();
                return;
            }
            if (key == Key.D && modifiers == ModifierKeys.Control)
            {
                // The text comes from the current culture's short date and time formats, joined by
                // a space.
                ContentBox.CaretPosition.InsertTextInRun(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
                IsModified = true;
            }
        }

        private void ReminderButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the reminder settings for this note, as Ctrl+R does.
            DesktopNotesManager.GetInstance().ShowReminderSetting(this);
        }

        private void ReminderButton_MouseEnter(object sender, MouseEventArgs e)
        {
            // The tooltip is rebuilt from the reminder time on each hover, but only when the note
            // has a reminder; otherwise the existing tooltip stays.
            if (note.HasReminder)
            {
                ReminderButtonBorder.ToolTip = DesktopNotesManager.GetInstance().FormatReminderTime(GetReminder().ReminderTime);
            }
        }

        private void InkBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Any finished stroke counts as an edit.
            this.IsModified = true;

        }

        /// <summary>
        ///  设置启动内存清理的定时器
        /// </summary>
        public void StartMemoryCleanup()
        {
            // Each call adds another subscription, so calling it twice makes every tick collect
            // twice as often.
            this.timerCleanMemory.Tick += new System.EventHandler(TimerTick);
        }

        /// <summary>
        ///  停止内存清理的定时器
        /// </summary>
        public void StopMemoryCleanup()
        {
            // Removal by a new delegate works because delegates compare equal by target and
            // method.
            this.timerCleanMemory.Tick -= new System.EventHandler(TimerTick);
        }

        private void TimerTick(object sender, EventArgs e)
        {
            //回收GC堆积的内存
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// Dispose 方法将程序正在使用的系统都消毁
        /// </summary>
        public void Dispose()
        {
            // The finalizer is suppressed because the managed cleanup has already run.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose 方法的受保护版本.
        /// </summary>
        protected void Dispose(bool disposeManagedResources)
        {
            //不要卸载可视对象否则视图将不可用

            if (disposeManagedResources)
            {
                //卸载与该类相关的事件

                timerNotesHover.Tick -= new System.EventHandler(this.timerNotesHover_Tick);
                // Handlers are removed and timers stopped only on the managed path; the finalizer
                // path only drops references. Visual elements are left alone so the view stays
                // usable.
                timerConfigHover.Tick -= new System.EventHandler(this.timerConfigHover_Tick);
                timerNotesHover.Stop();
                timerConfigHover.Stop();
                timerCleanMemory.Stop();
                StopMemoryCleanup();
            }

            //将本类相关的引用指向null

            timerNotesHover = null;
            // Only the hover and autosave timers are set to null here.
            timerConfigHover = null;

            // Dropping the resize border references makes later identity checks in the resize
            // handlers match nothing.
            fWestPanel = null;
            fNorthWestPanel = null;
            fNorthPanel = null;
            fNorthEastPanel = null;
            fEastPanel = null;
            fSouthEastPanel = null;
            fSouthPanel = null;
            fSouthWestPanel = null;

            daOpacityUp = null;
            daOpacityDown = null;
        }

        ~Note()
        {
            // Finalizer path: only the references are dropped.
            Dispose(false);
        }

        private void Note_Closed(object sender, EventArgs e)
        {
            // The note is unregistered from the desktop manager and tray caches before the timers
            // are released. The working-set trim comes last, after its references are gone.
            DesktopNotesManager.GetInstance().RemoveNote(this);
            TrayIconHost.GetInstance().ClearCaches();
            Dispose();
            SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
        }

        private void InkBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Ink replacements raised before the window has loaded are not counted as edits.
            if (this.IsLoaded)
            {
                this.IsModified = true;
            }

        }

        private void ResizeBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Resizing is ignored while the window is maximized. Capturing the mouse keeps
            // MouseMove events arriving on this border even after the pointer leaves it.
            if (WindowState != WindowState.Maximized)
            {
                Border border = (Border)sender;
                mouseDown = GetResizeAnchor(e.GetPosition(this), border);
                border.CaptureMouse();
            }
        }

        /// <summary>
        /// Static because it needs only the sender: it releases the capture taken in the mouse-down
        /// handler, which ends the resize.
        /// </summary>
        private static void ResizeBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Border border = (Border)sender;
            border.ReleaseMouseCapture();
        }

        private void ResizeBorder_MouseMove(object sender, MouseEventArgs e)
        {
            Border border = (Border)sender;
            // Only a border holding the capture resizes the window, so plain hovering over an edge
            // does nothing.
            if (border.IsMouseCaptured)
            {
                ResizeWindow(e.GetPosition(this), border);
            }
        }
    }
}
