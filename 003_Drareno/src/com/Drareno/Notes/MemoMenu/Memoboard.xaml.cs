using System;
using System.Windows.Input;
using com.Drareno.Model;
using com.Drareno.Resource;
using com.Drareno.SqliteServer;
using com.Drareno.Utility;
using com.Drareno.Notes.MenuBase;

namespace com.Drareno.Notes.MemoMenu
{
    /// <summary>
    /// 便签板菜单：新建、重命名、删除便签板，特殊便签板
    /// </summary>
    public sealed partial class Memoboard : PopupEx
    {
        public Memoboard()
        {
            InitializeComponent();
            SpecialBoardsItem.SubMenu = new MainMenu.MemoboardMenu();
            SetI18N(NewBoardItem);
            SetI18N(RenameBoardItem);
            SetI18N(DeleteBoardItem);
            SetI18N(SpecialBoardsItem);
        }

        private void SetI18N(ekMenuItem control)
        {
            control.Title = libLan.I18N(control, "menu.", string.Empty);
        }

        /// <summary>
        /// The board the memoboard shows, or null when it is a special board, which cannot be
        /// renamed or deleted.
        /// </summary>
        private MemoboardModel CurrentBoard()
        {
            MemoboardModel board = MemoboardManager.GetInstance().memoboardWindow.GetCurrentMemoboard();
            if (board == null || PicklistServer.IsSpecialMemoId(board.ID))
            {
                return null;
            }
            return board;
        }

        /// <summary>
        /// A new top-level board, laid out from the start as MemoboardManager begins.
        /// </summary>
        private void NewBoard_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MemoboardName dialog = new MemoboardName(string.Empty);
            if (dialog.ShowDialog() == true)
            {
                new MemoboardServer().Insert(new MemoboardModel(GUIDEx.Get(), PicklistServer.GetSpecialMemoID(SpecialMemoType.TopLevel), dialog.Caption, new MemoPosition(1, -1, 1, null), false, DateTime.Now, DateTime.Now));
                MemoboardManager.GetInstance().memoboardWindow.RefreshAll();
            }
        }

        private void RenameBoard_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MemoboardModel board = CurrentBoard();
            if (board == null)
            {
                return;
            }
            MemoboardName dialog = new MemoboardName(board.Caption);
            if (dialog.ShowDialog() == true)
            {
                board.Caption = dialog.Caption;
                new MemoboardServer().Update(board);
                MemoboardManager.GetInstance().memoboardWindow.RefreshAll();
            }
        }

        /// <summary>
        /// Deletes the board with its sub-boards (their notes go to the trash), then shows the
        /// memoboard's start board.
        /// </summary>
        private void DeleteBoard_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MemoboardModel board = CurrentBoard();
            if (board == null)
            {
                return;
            }
            new MemoboardServer().Delete(board);
            MemoboardManager.GetInstance().ShowMemoboard(PicklistServer.GetSpecialMemoID(SpecialMemoType.New));
            MemoboardManager.GetInstance().memoboardWindow.RefreshAll();
        }
    }
}
