/*
 * Tray submenu that acts on all desktop notes at once through DesktopNotesManager: show, hide,
 * bring to front and toggle footers. Show and hide also save the choice through ConfigServer, so
 * it persists. Bring to front and the footer toggle change only the open windows.
 */
using System.Windows.Input;
using com.Drareno.Resource;
using com.Drareno.SqliteServer;
using com.Drareno.Notes.MenuBase;

namespace com.Drareno.Notes.MainMenu
{
    /// <summary>
    /// 托盘菜单的桌面便签子菜单：全部显示、全部隐藏、全部置前、显示/隐藏页脚（同热键）
    /// </summary>
    public sealed partial class MeasureMenu : PopupEx
    {
        public MeasureMenu()
        {
            InitializeComponent();
            SetI18N(ShowAllItem);
            SetI18N(HideAllItem);
            SetI18N(FrontAllItem);
            SetI18N(FootersItem);
        }

        private void SetI18N(ekMenuItem control)
        {
            control.Title = libLan.I18N(control, "menu.", string.Empty);
        }

        private void ShowAll_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The windows change first and the setting is saved after. If the save throws, the
            // notes are already shown but the stored value stays the old one.
            DesktopNotesManager.GetInstance().SetNotesVisible(true);
            new ConfigServer().UpdateIsShowDesktopNotes(true);
        }

        private void HideAll_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DesktopNotesManager.GetInstance().SetNotesVisible(false);
            new ConfigServer().UpdateIsShowDesktopNotes(false);
        }

        private void FrontAll_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DesktopNotesManager.GetInstance().ActivateNotes();
        }

        private void Footers_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Each click flips the footers, so this item keeps no state of its own.
            DesktopNotesManager.GetInstance().ToggleNoteFooters();
        }
    }
}
