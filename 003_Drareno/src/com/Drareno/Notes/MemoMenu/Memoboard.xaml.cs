/*
 * Memoboard menu for creating, renaming and deleting boards. Each action calls
 * MemoboardManager.memoboardWindow, so the menu expects that window to exist. The special-boards
 * item reuses the tray's MemoboardMenu as a nested submenu, built once in the constructor.
 */
using System.Windows.Input;
using com.Drareno.Resource;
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

        private void NewBoard_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MemoboardManager.GetInstance().memoboardWindow.NewMemoboard();
        }

        private void RenameBoard_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // RenameMemoboard takes the new name from the window's name box and leaves special
            // boards unchanged.
            MemoboardManager.GetInstance().memoboardWindow.RenameMemoboard();
        }

        private void DeleteBoard_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // DeleteMemoboard also skips special boards. After a deletion it moves the window to
            // the New board.
            MemoboardManager.GetInstance().memoboardWindow.DeleteMemoboard();
        }
    }
}
