/*
 * Tray submenu that opens the memoboard window on a special board. Each item asks PicklistServer
 * for the ID of one special board (New, Desktop, Reminder or Trash) and passes it to
 * MemoboardManager.ShowMemoboard. All four share this one path and differ only in the
 * SpecialMemoType. The memoboard's own menu reuses this class as its special-boards submenu.
 */
using System.Windows.Input;
using com.Drareno.Model;
using com.Drareno.Resource;
using com.Drareno.SqliteServer;
using com.Drareno.Notes.MenuBase;

namespace com.Drareno.Notes.MainMenu
{
    /// <summary>
    /// 托盘菜单的便签板子菜单：打开便签板、特殊便签板
    /// </summary>
    public sealed partial class MemoboardMenu : PopupEx
    {
        public MemoboardMenu()
        {
            InitializeComponent();
            SetI18N(OpenMemoboardItem);
            SetI18N(DesktopBoardItem);
            SetI18N(ReminderBoardItem);
            SetI18N(TrashBoardItem);
        }

        private void SetI18N(ekMenuItem control)
        {
            control.Title = libLan.I18N(control, "menu.", string.Empty);
        }

        /// <summary>
        /// Same as the memoboard hotkey.
        /// </summary>
        private void OpenMemoboard_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Memoboards.FindMemoboard turns a special ID into a built model whose caption comes
            // from the memoboards.New key, so no database row is needed.
            MemoboardManager.GetInstance().ShowMemoboard(PicklistServer.GetSpecialMemoID(SpecialMemoType.New));
        }

        private void DesktopBoard_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MemoboardManager.GetInstance().ShowMemoboard(PicklistServer.GetSpecialMemoID(SpecialMemoType.Desktop));
        }

        private void ReminderBoard_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MemoboardManager.GetInstance().ShowMemoboard(PicklistServer.GetSpecialMemoID(SpecialMemoType.Reminder));
        }

        private void TrashBoard_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // With the Trash board open, the Trash menu's Restore and Empty items act on it
            // through the memoboard window.
            MemoboardManager.GetInstance().ShowMemoboard(PicklistServer.GetSpecialMemoID(SpecialMemoType.Trash));
        }
    }
}
