/*
 * Help menu shared by the memoboard toolbar and the tray menu. It opens the help page in the
 * default browser through Process.Start, and it shows the startup tips and the about window as
 * modal dialogs.
 */
using System;
using System.Windows.Input;
using com.Drareno.Resource;
using com.Drareno.Notes.MenuBase;

namespace com.Drareno.Notes.MemoMenu
{
    /// <summary>
    /// 帮助菜单：帮助页面、启动提示、关于（便签板工具栏和托盘菜单共用）
    /// </summary>
    public sealed partial class Help : PopupEx
    {
        public Help()
        {
            InitializeComponent();
            SetI18N(HelpPageItem);
            SetI18N(TipsItem);
            SetI18N(AboutItem);
        }

        private void SetI18N(ekMenuItem control)
        {
            control.Title = libLan.I18N(control, "menu.", string.Empty);
        }

        /// <summary>
        /// The same user guide page the toolbar's home button opens.
        /// </summary>
        private void HelpPage_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Process.Start hands a web address to the shell. If launching fails, the exception's
            // message is shown in a box, and the exception does not leave the mouse handler.
            try
            {
                System.Diagnostics.Process.Start("http://sonote.drareno.vc/index.php/Help");
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        private void Tips_MouseUp(object sender, MouseButtonEventArgs e)
        {
            new OpenTrip().ShowDialog();
        }

        private void About_MouseUp(object sender, MouseButtonEventArgs e)
        {
            new About().ShowDialog();
        }
    }
}
