/*
 * Tray submenu for registering and the about box. The constructor titles each item from localised
 * text under the menu. prefix.
 */
using System.Windows.Input;
using com.Drareno.Resource;
using com.Drareno.Notes.MenuBase;

namespace com.Drareno.Notes.MainMenu
{
    /// <summary>
    /// 托盘菜单的注册子菜单：注册、关于
    /// </summary>
    public sealed partial class GoldMenu : PopupEx
    {
        public GoldMenu()
        {
            InitializeComponent();
            SetI18N(RegisterItem);
            SetI18N(AboutItem);
        }

        private void SetI18N(ekMenuItem control)
        {
            control.Title = libLan.I18N(control, "menu.", string.Empty);
        }

        private void Register_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Both items open their window modally, so the mouse-up handler returns only after
            // that window closes.
            new RegisterTip().ShowDialog();
        }

        private void About_MouseUp(object sender, MouseButtonEventArgs e)
        {
            new About().ShowDialog();
        }
    }
}
