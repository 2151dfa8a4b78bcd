/*
 * Shows one stored note on a board canvas and keeps the store in step with what the user types or
 * draws. LoadModel copies a NoteModel into the title box, the rich-text or ink body, colour,
 * position, reminder badge and opacity; later text changes and collected strokes set isDirty. A
 * three-second DispatcherTimer, started on Loaded, writes a dirty note back through
 * SyncNoteFromView and NoteServer, and Unloaded flushes once more before stopping it. Trashing
 * saves the note with IsTrash set, closes any desktop window for the same note and removes the
 * control from its Canvas.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using com.Drareno.Utility;
using com.Drareno.Model;
using com.Drareno.SqliteServer;
using com.Drareno.Resource;

namespace com.Drareno.Notes
{
    /// <summary>
    /// 便签板上的便签
    /// </summary>
    public sealed partial class NoteControl : UserControl, IDisposable
    {
        public delegate void SelectedHandler(NoteControl noteControl);

        /// <summary>
        /// Called from MouseDown with this control; null means no one is told of the selection.
        /// </summary>
        public SelectedHandler SelectedCallback;
        /// <summary>
        /// Read only inside LoadModel, so it must be set before LoadModel to affect the boxes.
        /// </summary>
        public bool IsEditable = true;
        public bool IsLoading = true;
        /// <summary>
        /// 是否发生改变
        /// </summary>
        public bool isDirty = false;

        private NoteModel note;
        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so its handler can read the boxes directly.
        /// </summary>
        private DispatcherTimer timerSave = new DispatcherTimer(DispatcherPriority.Normal);

        public NoteControl()
        {
            InitializeComponent();
            libLan.SetToolTip(btnCloseToTrash, string.Empty, string.Empty);
            timerSave.Tick += new EventHandler(timerSave_Tick);
            timerSave.Interval = TimeSpan.FromSeconds(3);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            timerSave.Start();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Saves any pending change before the timer stops; the handler ignores its arguments,
            // so nulls are fine.
            timerSave_Tick(null, null);
            timerSave.Stop();
        }

        public NoteModel NoteInfo
        {
            get { return note; }
        }

        public NoteModel getNote()
        {
            return note;
        }

        /// <summary>
        /// 设置便签
        /// </summary>
        public void LoadModel(NoteModel value)
        {
            // The model is kept by reference; SyncNoteFromView later writes into this same object.
            note = value;
            m_textbox.Text = note.Title;
            if (!string.IsNullOrEmpty(note.TitleFormat.ToString()))
            {
                note.TitleFormat.SetStyle(m_textbox);
            }
            // NoteType index 2 is an ink note: Rtf then holds Base64 of the saved strokes rather
            // than a XAML package.
            if (note.NoteType.Index == 2)
            {
                if (!string.IsNullOrEmpty(note.Rtf))
                {
                    InkBox.Strokes = new StrokeCollection(new MemoryStream(Convert.FromBase64String(note.Rtf)));
                }
                InkBox.Visibility = Visibility.Visible;
                ContentBox.Visibility = Visibility.Collapsed;
            }
            else if (!string.IsNullOrEmpty(note.Rtf))
            {
                TextRange textRange = new TextRange(ContentBox.Document.ContentStart, ContentBox.Document.ContentEnd);
                // Other types with Rtf get it decoded from Base64 and loaded as a XamlPackage into
                // the rich text box.
                textRange.Load(new MemoryStream(Convert.FromBase64String(note.Rtf)), DataFormats.XamlPackage);
            }
            // A locked note hides both bodies, whatever its type, leaving only the title.
            if (note.IsLock)
            {
                ContentBox.Visibility = Visibility.Collapsed;
                InkBox.Visibility = Visibility.Collapsed;
            }
            // The title is read-only when the board is not editable or the note is locked; the
            // body follows IsEditable alone.
            m_textbox.IsReadOnly = !IsEditable || note.IsLock;
            ContentBox.IsReadOnly = !IsEditable;
            InkBox.IsEnabled = IsEditable;
            BodyBorder.Background = new SolidColorBrush(note.Color.ToColor());
            // Attached Canvas positions only take effect while the parent is a Canvas.
            Canvas.SetLeft(this, note.Position.X);
            Canvas.SetTop(this, note.Position.Y);
            SetReminderTip(note.HasReminder ? new ReminderServer().GReminderModel(note.ID) : null);
            SetTansparency();
            // Cleared last so the loading steps above do not count as an edit.
            isDirty = false;
        }

        /// <summary>
        /// 从界面取回便签内容
        /// </summary>
        private NoteModel SyncNoteFromView()
        {
            note.Title = m_textbox.Text;
            note.TitleFormat.Update(m_textbox);
            // Type 1 stores both the plain text, blanked for a locked note, and the full
            // XamlPackage as Base64; types other than 1 and 2 update only the title.
            if (note.NoteType.Index == 1)
            {
                TextRange textRange = new TextRange(ContentBox.Document.ContentStart, ContentBox.Document.ContentEnd);
                note.Content = note.IsLock ? string.Empty : textRange.Text;
                MemoryStream ms = new MemoryStream();
                textRange.Save(ms, DataFormats.XamlPackage);
                note.Rtf = Convert.ToBase64String(ms.ToArray());
            }
            else if (note.NoteType.Index == 2)
            {
                MemoryStream ms = new MemoryStream();
                InkBox.Strokes.Save(ms);
                note.Rtf = Convert.ToBase64String(ms.ToArray());
            }
            // A locked note's Rtf is DES-encrypted with the user's key, only when a password is
            // set and there is content.
            if (note.IsLock && new UserServer().HasPassword() && !string.IsNullOrEmpty(note.Rtf))
            {
                note.Rtf = DES.EncryptDES(note.Rtf, new UserServer().GetDESPassword());
            }
            // Returns the same field object, now updated, so callers can pass it straight to
            // NoteServer.
            return note;
        }

        private void timerSave_Tick(object sender, EventArgs e)
        {
            // Does nothing until LoadModel has set a note and an edit has happened.
            if (isDirty && note != null)
            {
                new NoteServer().Update(SyncNoteFromView());
                isDirty = false;
                NoteManager.RefreshNote(note.ID);
            }
        }

        private void Content_Changed(object sender, TextChangedEventArgs e)
        {
            // Only changes after Loaded count as edits; TextChanged raised while the control is
            // being built is ignored.
            if (this.IsLoaded)
            {
                isDirty = true;
            }
        }

        private void InkBox_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            // Strokes raise no TextChanged, so ink edits are flagged here.
            isDirty = true;
        }

        public void FocusContent()
        {
            ContentBox.Focus();
        }

        public void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (SelectedCallback != null)
            {
                SelectedCallback(this);
            }
        }

        public void Unselect()
        {
            // A thickness of 1 is the unselected state that SetTansparency checks for.
            BodyBorder.BorderThickness = new Thickness(1);
            SetTansparency();
        }

        /// <summary>
        ///  设置便签的透明度
        /// </summary>
        public void SetTansparency()
        {
            // Only an unselected note (border 1) gets the stored opacity; the value string is
            // parsed with the current culture.
            if (BodyBorder.BorderThickness.Left == 1)
            {
                Opacity = double.Parse(note.Tansparency.Value);
            }
        }

        /// <summary>
        ///  显示提醒时间
        /// </summary>
        public void SetReminderTip(ReminderModel reminder)
        {
            if (reminder == null)
            {
                ReminderBorder.Visibility = Visibility.Collapsed;
                return;
            }
            ReminderBorder.Visibility = Visibility.Visible;
            ReminderBorder.ToolTip = DesktopNotesManager.GetInstance().FormatReminderTime(reminder.ReminderTime);
        }

        /// <summary>
        /// 删除到回收站
        /// </summary>
        public void toolTrash_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The reminder row is deleted and the flag cleared first, so the saved note carries no
            // reminder.
            if (note.HasReminder)
            {
                note.HasReminder = false;
                new ReminderServer().Delete(note.ID);
            }
            note.IsTrash = true;
            // Written at once instead of waiting for the timer, which Dispose stops below.
            new NoteServer().Update(SyncNoteFromView());
            Note desktopNote = DesktopNotesManager.GetInstance().FindNote(note.ID);
            if (desktopNote != null)
            {
                desktopNote.Close();
            }
            ((Canvas)Parent).Children.Remove(this);
            // Stops the save timer and detaches its handler.
            Dispose();
        }

        private void m_textbox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Title and body open different menus, both placed at the mouse point.
            ContextMenuLauncher.ShowContextMenu<NoteControl>(this, m_textbox, PlacementMode.MousePoint, MenuKind.Title);
        }

        private void ContentBox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ContextMenuLauncher.ShowContextMenu<NoteControl>(this, ContentBox, PlacementMode.MousePoint, MenuKind.Note);
        }

        public void Dispose()
        {
            timerSave.Stop();
            // A new delegate for the same method and target compares equal, so this removes the
            // handler added in the constructor.
            timerSave.Tick -= new EventHandler(timerSave_Tick);
        }
    }
}
