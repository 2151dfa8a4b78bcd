/*
 * Trash board menu. Restore puts back the note selected in the memoboard window, and Empty deletes
 * all trashed notes. Both act through MemoboardManager.memoboardWindow, which then reloads its
 * lists.
 */
using System.Windows.Input;
using com.Drareno.Resource;
using com.Drareno.Notes.MenuBase;

namespace com.Drareno.Notes.MemoMenu
{
    /// <summary>
    /// 回收站菜单：还原选中的便签、清空回收站
    /// </summary>
    public sealed partial class Trash : PopupEx
    {
        public Trash()
        {
            InitializeComponent();
            SetI18N(RestoreItem);
            SetI18N(EmptyItem);
        }

        private void SetI18N(ekMenuItem control)
        {
            control.Title = libLan.I18N(control, "menu.", string.Empty);
        }

        private void Restore_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // With no note selected, RestoreNote does nothing.
            MemoboardManager.GetInstance().memoboardWindow.RestoreNote();
        }

        private void Empty_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MemoboardManager.GetInstance().memoboardWindow.EmptyTrash();
        }
    }
}
