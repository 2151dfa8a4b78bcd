/*
 * Single shared host for the notification-area icon. Its constructor builds the Main popup menu
 * and the icon. Right-click shows that menu, left-click creates a new note in a random color, and
 * closing the popup disposes and clears its five submenus. The icon is only created when the
 * NotepadDisplay setting is not "right". The class also hands out fixed label strings and clears
 * the shared SharedHolder instances.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using H.NotifyIcon;
using H.NotifyIcon.Core;
using com.Drareno.Notes;
using com.Drareno.Notes.MainMenu;

public sealed class TrayIconHost
{
    private static TrayIconHost _me = null;
    public TaskbarIcon trayIcon;

    private Main main = null;
    private string trayiconNoteTxt = "\u5feb\u901f\u6bd4\u4f8b\u6807\u5c3a\uff08Ctrl+A\uff09";
    private string trayiconAbout = "\u8f6f\u4ef6\u4fe1\u606f"; //软件信息
    private string trayiconPreference = "\u8f6f\u4ef6\u8bbe\u7f6e"; //软件设置
    private string trayiconHelp = "\u5e2e\u52a9\u641c\u7d22"; //帮助搜索

    private TrayIconHost()
    {
        main = new Main();
        CreateTrayIcon();
    }

    /// <summary>
    /// 获取实例对象（运行环境中只能有一个实例）。
    /// </summary>
    /// <returns></returns>
    public static TrayIconHost GetInstance()
    {
        if (_me == null)
        {
            try
            {
                // If construction throws, the message is shown and null is returned; the next call
                // tries again because _me is still null.
                _me = new TrayIconHost();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        return _me;
    }

    /// <summary>
    /// 初始化托盘图标及启动事件。
    /// </summary>
    public void CreateTrayIcon()
    {
        // The setting is compared ignoring case; when it is "right", no icon is created and
        // trayIcon stays null.
        if (!ConfigProvider.GetInstance().LoadConfigModel().NotepadDisplay.ToLower().Equals("right"))
        {
            trayIcon = new TaskbarIcon();
            trayIcon.IconSource = new BitmapImage(new Uri("pack://application:,,,/Resource/app.ico", System.UriKind.RelativeOrAbsolute));
            trayIcon.TrayPopup = main;
            trayIcon.TrayPopupResolved.Closed += TrayPopupClosed;
            trayIcon.PopupActivation = PopupActivationMode.RightClick;
            trayIcon.LeftClickCommand = new LeftClickCommand(new LeftClickCommand.LeftClick(LeftClick));

            trayIcon.ToolTipText = "Sonote";
            trayIcon.ForceCreate(false);
        }
    }

    //释放资源
    private void TrayPopupClosed(object sender, EventArgs e)
    {
        main.subMenu_Memoboard.SubMenu.Dispose();
        main.subMenu_Tool.SubMenu.Dispose();
        main.subMenu_gold.SubMenu.Dispose();
        main.subMenu_Measure.SubMenu.Dispose();
        main.subMenu_help.SubMenu.Dispose();

        // This runs every time the popup closes, so the submenus are released between openings of
        // the menu.
        main.subMenu_Memoboard.SubMenu = null;
        main.subMenu_Tool.SubMenu = null;
        main.subMenu_gold.SubMenu = null;
        main.subMenu_Measure.SubMenu = null;
        main.subMenu_help.SubMenu = null;
    }

    //single click
    private void LeftClick(object sender, EventArgs e)
    {
        NoteManager.CreateNote(NoteManager.PickRandomNoteColor(), string.Empty);
    }

    public string GetOpenLabel()
    {
        return trayiconNoteTxt;
    }

    public string GetExitLabel()
    {
        return trayiconAbout;
    }

    public string GetSettingsLabel()
    {
        return trayiconPreference;
    }

    public string GetAboutLabel()
    {
        return trayiconHelp;
    }


    //Dispose global windows
    public void ClearCaches()
    {
        // Each line empties the shared instance held for one type.
        SharedHolder<Note>.Instance = null;
        SharedHolder<NoteControl>.Instance = null;
        SharedHolder<Memoboards>.Instance = null;
        SharedHolder<Preferences>.Instance = null;
    }


}//End class
