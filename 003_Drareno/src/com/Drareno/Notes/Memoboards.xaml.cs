/*
 * Memoboard window. The left list holds the five special boards (New, Desktop, Reminder, Trash,
 * Search) followed by each user board whose row is not marked deleted. The right canvas shows the
 * notes of currentMemoboard. Special boards have no row of their own: their models are built on
 * the fly from PicklistServer IDs and localised captions. Changing boards goes through
 * setFocusNote, which sets currentMemoboard and calls RefreshAll, and RefreshAll rebuilds the list
 * and then loads notes through NoteManager by board kind.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.Drareno.Utility;
using com.Drareno.Model;
using com.Drareno.SqliteServer;
using com.Drareno.Resource;
using com.Drareno.Notes.MemoMenu;

namespace com.Drareno.Notes
{
    /// <summary>
    /// 便签板窗口：左边是便签板列表，右边是当前便签板的便签
    /// </summary>
    public sealed partial class Memoboards : Window
    {
        /// <summary>
        /// 列表中的特殊便签板
        /// </summary>
        private static readonly SpecialMemoType[] listedSpecialMemos = new SpecialMemoType[]
        {
            SpecialMemoType.New, SpecialMemoType.Desktop, SpecialMemoType.Reminder, SpecialMemoType.Trash, SpecialMemoType.Search
        };

        /// <summary>
        /// NoteServer 能列出的特殊便签板
        /// </summary>
        private static readonly SpecialMemoType[] specialNoteLists = new SpecialMemoType[]
        {
            SpecialMemoType.Desktop, SpecialMemoType.Reminder, SpecialMemoType.Trash
        };

        /// <summary>
        /// The board on show. It is set by the constructor and by setFocusNote, and read by
        /// RefreshAll, rename, delete and GetNewNotePosition.
        /// </summary>
        private MemoboardModel currentMemoboard;
        /// <summary>
        /// Set to null on each board change, so a control from the old canvas is not focused or
        /// restored.
        /// </summary>
        private NoteControl selectedNoteControl;
        /// <summary>
        /// The arrange cursor, reset by ResetArrange and advanced by ArrangePosition. It is kept
        /// only in memory, never saved.
        /// </summary>
        private MemoPosition arrangePosition;
        /// <summary>
        /// True while RefreshAll fills BoardList. This stops the SelectionChanged events it causes
        /// from calling setFocusNote and re-entering RefreshAll.
        /// </summary>
        private bool isLoadingBoards;

        public Memoboards(Guid id)
        {
            InitializeComponent();
            this.FontFamily = libLan.Instance().FontFamily;
            this.Title = libLan.I18N("memoboards.Title");
            foreach (ContentControl control in new ContentControl[] { SearchButton, MatchCaseCheckBox, NewNoteButton, NoteToolButton, MemoboardButton, MemoboardToolButton, TrashButton, HelpButton })
            {
                control.Content = libLan.I18N(control, "memoboards.", string.Empty);
            }
            LoadSearchHistory();
            // The board is looked up here, but its notes are read only in Window_Loaded. If the ID
            // matches neither a stored board nor a special one, FindMemoboard returns null and the
            // next line throws.
            currentMemoboard = FindMemoboard(id);
            BoardNameBox.Text = currentMemoboard.Caption;
        }

        /// <summary>
        /// MemoboardManager 记下本窗口后才读取便签
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshAll();
        }

        private static MemoPosition NewMemoPosition()
        {
            // New boards and each arrange pass start from this same value.
            return new MemoPosition(1, -1, 1, null);
        }

        private static MemoboardModel SpecialMemoboard(SpecialMemoType type)
        {
            Guid id = PicklistServer.GetSpecialMemoID(type);
            // The special ID serves as both the board's ID and its parent ID. The caption key is
            // memoboards. plus the enum name, for example memoboards.Trash.
            return new MemoboardModel(id, id, libLan.I18N("memoboards." + type.ToString()), NewMemoPosition(), false, DateTime.Now, DateTime.Now);
        }

        private static MemoboardModel FindMemoboard(Guid id)
        {
            // The stored board, if any, is read first. The loop then replaces it with a built
            // model when the ID belongs to a special board, so special IDs never depend on a
            // database row.
            MemoboardModel memoboard = new MemoboardServer().GetEntity(id);
            foreach (SpecialMemoType type in Enum.GetValues(typeof(SpecialMemoType)))
            {
                if (PicklistServer.GetSpecialMemoID(type) == id)
                {
                    memoboard = SpecialMemoboard(type);
                }
            }
            return memoboard;
        }

        /// <summary>
        /// 显示便签板（便签板或特殊便签板的ID）
        /// </summary>
        public void setFocusNote(Guid id)
        {
            MemoboardModel memoboard = FindMemoboard(id);
            // An unknown ID leaves the window on its current board.
            if (memoboard == null)
            {
                return;
            }
            currentMemoboard = memoboard;
            selectedNoteControl = null;
            BoardNameBox.Text = memoboard.Caption;
            RefreshAll();
            Activate();
        }

        public void SetFocus(object sender, RoutedEventArgs e)
        {
            Activate();
            // Focus goes to the selected note's content when a note is selected, and to the search
            // box otherwise.
            if (selectedNoteControl != null)
            {
                selectedNoteControl.FocusContent();
            }
            else
            {
                SearchBox.Focus();
            }
        }

        public MemoboardModel GetCurrentMemoboard()
        {
            return currentMemoboard;
        }

        /// <summary>
        /// 重新读取便签板列表和当前便签板的便签
        /// </summary>
        public void RefreshAll()
        {
            // This must be set before Items.Clear and the adds, because they raise
            // SelectionChanged.
            isLoadingBoards = true;
            BoardList.Items.Clear();
            foreach (SpecialMemoType type in listedSpecialMemos)
            {
                BoardList.Items.Add(SpecialMemoboard(type));
            }
            DataTable dt = new MemoboardServer().GetAllData();
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // true.Equals matches only a boxed bool true, so a row with false or DBNull in
                    // IsDelete is listed.
                    if (!true.Equals(dr["IsDelete"]))
                    {
                        // Each board is read again by its ID through GetEntity, not built from the
                        // row.
                        BoardList.Items.Add(new MemoboardServer().GetEntity(new Guid(dr["ID"].ToString())));
                    }
                }
            }
            // The selection is matched by ID because every refresh puts new model objects in the
            // list, the special ones included.
            foreach (MemoboardModel memoboard in BoardList.Items)
            {
                if (memoboard.ID == currentMemoboard.ID)
                {
                    BoardList.SelectedItem = memoboard;
                }
            }
            isLoadingBoards = false;

            // The canvas notes are cleared before loading, and then one of three cases runs.
            // Desktop, Reminder and Trash load through LoadSpecialMemoNotes. Search only empties
            // the canvas until a search is run. Any other board, New included, is drawn by
            // RedrawAllNotes.
            MemoboardManager.GetInstance().ClearNotes();
            foreach (SpecialMemoType type in specialNoteLists)
            {
                if (PicklistServer.GetSpecialMemoID(type) == currentMemoboard.ID)
                {
                    NoteManager.LoadSpecialMemoNotes(type);
                    return;
                }
            }
            if (PicklistServer.GetSpecialMemoID(SpecialMemoType.Search) == currentMemoboard.ID)
            {
                NoteCanvas.Children.Clear();
                return;
            }
            NoteManager.RedrawAllNotes();
        }

        public void SelectNoteControl(NoteControl noteControl)
        {
            // Only a different previous control is unselected; choosing the same control again
            // just reapplies the highlight.
            if (selectedNoteControl != null && selectedNoteControl != noteControl)
            {
                selectedNoteControl.Unselect();
            }
            selectedNoteControl = noteControl;
            // A border of 2 and full opacity mark the selected note.
            noteControl.BodyBorder.BorderThickness = new Thickness(2);
            noteControl.Opacity = 1;
        }

        public NoteControl GetSelectedNoteControl()
        {
            return selectedNoteControl;
        }

        /// <summary>
        /// 当前便签板上新便签的位置，便签板记住下一个位置
        /// </summary>
        public Position GetNewNotePosition()
        {
            // The position comes from the board's stored MemoPostion. The board's cursor is then
            // replaced by the manager's new one and saved, so the next note lands at the following
            // spot even after a restart.
            Position position = MemoboardManager.GetInstance().ComputeNextPosition(currentMemoboard.MemoPostion);
            currentMemoboard.MemoPostion = MemoboardManager.GetInstance().CreateMemoPosition();
            new MemoboardServer().UpdateMemoPosition(currentMemoboard.ID, currentMemoboard.MemoPostion.ToString());
            return position;
        }

        public void ResetArrange()
        {
            arrangePosition = NewMemoPosition();
        }

        /// <summary>
        /// 排列显示时下一个便签的位置
        /// </summary>
        public Position ArrangePosition(Position size)
        {
            // This is the same step as GetNewNotePosition, but on arrangePosition, which is not
            // saved. ResetArrange sets the start of a pass.
            Position position = MemoboardManager.GetInstance().ComputeNextPosition(arrangePosition);
            arrangePosition = MemoboardManager.GetInstance().CreateMemoPosition();
            return position;
        }

        public MemoPosition GetDailyPosition()
        {
            return MemoboardManager.GetInstance().CreateMemoPosition();
        }

        /// <summary>
        /// 新建便签板
        /// </summary>
        public void NewMemoboard()
        {
            // The new board gets a fresh ID, the Folder special ID as its parent, a localised
            // default caption and a new position cursor. After the insert, setFocusNote switches
            // to it and the name box is selected, so typing replaces the name and Enter renames
            // the board.
            MemoboardModel memoboard = new MemoboardModel(GUIDEx.Get(), PicklistServer.GetSpecialMemoID(SpecialMemoType.Folder), libLan.I18N("memoboards.NewCaption"), NewMemoPosition(), false, DateTime.Now, DateTime.Now);
            new MemoboardServer().Insert(memoboard);
            setFocusNote(memoboard.ID);
            BoardNameBox.Focus();
            BoardNameBox.SelectAll();
        }

        /// <summary>
        /// 以名称框的文字重命名当前便签板
        /// </summary>
        public void RenameMemoboard()
        {
            // Special boards are not renamed: their captions come from localisation, not from the
            // database.
            if (!PicklistServer.IsSpecialMemoId(currentMemoboard.ID))
            {
                currentMemoboard.Caption = BoardNameBox.Text;
                new MemoboardServer().Update(currentMemoboard);
                // The list is reloaded so the new caption shows in it.
                RefreshAll();
            }
        }

        /// <summary>
        /// 删除当前便签板，其便签移入回收站
        /// </summary>
        public void DeleteMemoboard()
        {
            if (!PicklistServer.IsSpecialMemoId(currentMemoboard.ID))
            {
                // After deleting, the window moves to the New special board.
                new MemoboardServer().Delete(currentMemoboard);
                setFocusNote(PicklistServer.GetSpecialMemoID(SpecialMemoType.New));
            }
        }

        /// <summary>
        /// 还原回收站中选中的便签；从桌面删除的便签回到桌面
        /// </summary>
        public void RestoreNote()
        {
            if (selectedNoteControl != null)
            {
                // The trash flag is cleared first, then the note is read back. A note whose parent
                // is still the Trash board is moved to Desktop and shown as a desktop note; a note
                // with another parent simply returns to that board.
                new NoteServer().UpdateIsTrash(false, selectedNoteControl.NoteInfo.ID);
                NoteModel note = new NoteServer().GetEntity(selectedNoteControl.NoteInfo.ID);
                if (note.PID == PicklistServer.GetSpecialMemoID(SpecialMemoType.Trash))
                {
                    note.PID = PicklistServer.GetSpecialMemoID(SpecialMemoType.Desktop);
                    new NoteServer().Update(note);
                    NoteManager.ShowNoteById(note.ID);
                }
                RefreshAll();
            }
        }

        /// <summary>
        /// 清空回收站
        /// </summary>
        public void EmptyTrash()
        {
            new NoteServer().DeleteTrashNotes();
            RefreshAll();
        }

        private void LoadSearchHistory()
        {
            // The list is rebuilt from FindinfoServer each time, so it shows the stored history.
            SearchBox.Items.Clear();
            foreach (FindinfoModel info in new FindinfoServer().GetEntityList())
            {
                SearchBox.Items.Add(info.Info);
            }
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            string keyword = SearchBox.Text;
            // The keyword is saved before searching, even when it is empty. The typed text is put
            // back after the list is rebuilt.
            new FindinfoServer().Insert(new FindinfoModel(0, keyword));
            LoadSearchHistory();
            SearchBox.Text = keyword;
            // IsChecked is a bool?, so == true makes an unchecked or indeterminate box search
            // without matching case.
            NoteManager.SearchNotes(MatchCaseCheckBox.IsChecked == true, SearchType.TitleOrContentOrTag, keyword);
        }

        private void MenuButton_Click(object sender, RoutedEventArgs e)
        {
            // Each menu button's Tag holds a MemoMenuType name such as Trash, and Enum.Parse turns
            // it into the menu kind. A Tag that names no member throws.
            MenuLauncher.ShowMenu<Memoboards>(this, sender, (MemoMenuType)Enum.Parse(typeof(MemoMenuType), (string)((Button)sender).Tag));
        }

        private void BoardList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changes made while RefreshAll fills the list are ignored.
            if (!isLoadingBoards && BoardList.SelectedItem != null)
            {
                setFocusNote(((MemoboardModel)BoardList.SelectedItem).ID);
            }
        }

        private void BoardNameBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                RenameMemoboard();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Closing clears the manager's notes, so it holds none of this window's note controls.
            MemoboardManager.GetInstance().ClearNotes();
        }
    }
}
