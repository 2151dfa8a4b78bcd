/*
 * Root panel of the tray menu. The constructor titles the five items from localised text and gives
 * each a fresh popup as its submenu. Whenever the panel becomes visible again after the submenus
 * were cleared, it builds all five anew.
 */
using System.Windows;
using com.Drareno.Resource;
using com.Drareno.Notes.MenuBase;

namespace com.Drareno.Notes.MainMenu
{
    /// <summary>
    /// 托盘菜单
    /// </summary>
    public sealed partial class Main : MenuPanelBase
    {
        public Main()
        {
            InitializeComponent();
            SetI18N(subMenu_Memoboard);
            SetI18N(subMenu_Tool);
            SetI18N(subMenu_gold);
            SetI18N(subMenu_Measure);
            SetI18N(subMenu_help);
            // Built here for the first showing; later showings rely on the visibility handler.
            InitSubMenus();
            IsVisibleChanged += Main_IsVisibleChanged;
        }

        private void SetI18N(ekMenuItem control)
        {
            control.Title = libLan.I18N(control, "menu.", string.Empty);
        }

        /// <summary>
        /// The tray icon disposes and clears the submenus whenever its popup closes, so they are
        /// made again each time it opens.
        /// </summary>
        private void Main_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only subMenu_Memoboard is tested: InitSubMenus assigns all five together, so this
            // one null SubMenu is taken to mean the whole set needs rebuilding. A false NewValue
            // (hiding) does nothing.
            if ((bool)e.NewValue && subMenu_Memoboard.SubMenu == null)
            {
                InitSubMenus();
            }
        }

        private void InitSubMenus()
        {
            subMenu_Memoboard.SubMenu = new MemoboardMenu();
            subMenu_Tool.SubMenu = new MemoMenu.Tools();
            subMenu_gold.SubMenu = new GoldMenu();
            subMenu_Measure.SubMenu = new MeasureMenu();
            subMenu_help.SubMenu = new MemoMenu.Help();
        }
    }
}
