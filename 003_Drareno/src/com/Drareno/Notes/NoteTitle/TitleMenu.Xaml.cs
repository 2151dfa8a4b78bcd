/*
 * Right-click menu for a note title: three items, each given its submenu (font colour, font style,
 * more) and a localized title from libLan with the "menu." prefix.
 */
using com.Drareno.Notes.MenuBase;

namespace com.Drareno.Notes.NoteTitle
{
    /// <summary>
    /// 便签标题右键菜单：字体颜色、字体样式、更多
    /// </summary>
    public sealed partial class TitleMenu : PopupEx
    {
        public TitleMenu()
        {
            InitializeComponent();
            FontColorItem.SubMenu = new TitleMenu_FontColor();
            FontStyleItem.SubMenu = new TitleMenu_FontStyle();
            MoreItem.SubMenu = new TitleMenu_More();
            InitLanguage(FontColorItem);
            InitLanguage(FontStyleItem);
            InitLanguage(MoreItem);
        }

        private void InitLanguage(ekMenuItem cm)
        {
            cm.Title = Resource.libLan.I18N(cm, "menu.", "");
        }
    }
}
