/*
 * Builds the font popup menu and its color submenu. FontMenu gives each of its three items a
 * submenu of its own (font, size and color) and sets their localized titles. FontMenu_FontColor
 * lets the user choose a color in one of three ways: a Windows Forms color dialog, a random note
 * color, or a clicked thumbnail. Every one of these passes its color to SetColor, which hands it
 * to the shared Preferences instance.
 */
using System.Windows;
using System.Windows.Controls;


using H.NotifyIcon;
using com.Drareno.Notes.MenuBase;

namespace com.Drareno.Notes.PreferencesMenu
{
    /// <summary>
    /// 便签字体菜单
    /// </summary>
    public partial class FontMenu : PopupEx
    {
        public FontMenu()
        {
            // InitializeComponent must run first, because InitContent and InitLanguage read the
            // items named in XAML.
            this.InitializeComponent();
            this.InitContent();
            this.InitLanguage();
        }

        #region I18N

        private void InitLanguage()
        {
            this.InitLanguage(this.FontSizeItem);
            this.InitLanguage(this.FontColorItem);
            this.InitLanguage(this.FontItem);
        }
        private void InitLanguage(MenuBase.ekMenuItem e)
        {
            // The title is looked up by the element and the key "title", with an empty string as
            // the default.
            e.Title = com.Drareno.Resource.libLan.I18N(e, "title", string.Empty);
        }

        #endregion

        #region SetContent

        private void InitContent()
        {
            // Each FontMenu builds fresh submenu instances, so menus never share them.
            this.FontItem.SubMenu = new FontMenu_Font();
            this.FontSizeItem.SubMenu = new FontMenu_FontSize();
            this.FontColorItem.SubMenu = new FontMenu_FontColor();
        }

        #endregion


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// 便签字体菜单
    /// </summary>
    public partial class FontMenu_FontColor : PopupEx
    {
        public FontMenu_FontColor()
        {
            // InitializeComponent has to run before InitLanguage touches the two named buttons.
            this.InitializeComponent();
            this.InitLanguage();
        }

        #region Language

        private void InitLanguage()
        {
            this.InitLanguage(FirstColorButton);
            this.InitLanguage(this.SecondColorButton);
        }
        private void InitLanguage(MenuBase.ekMenuButton e)
        {
            e.Title = com.Drareno.Resource.libLan.I18N(e, "title", string.Empty);
        }

        #endregion

        #region  Color

        private void ekMenuButton_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The dialog is disposed on leaving the using block. If the user cancels, nothing
            // changes.
            using (System.Windows.Forms.ColorDialog ColorDialog = new System.Windows.Forms.ColorDialog())
            {
                ColorDialog.AllowFullOpen = true;
                if (ColorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The System.Drawing color from the dialog is copied one channel at a time
                    // into a WPF color. Alpha is copied too, so a dialog color of 255,128,0 with
                    // A=255 stays fully opaque.
                    System.Windows.Media.Color newColor = new System.Windows.Media.Color();
                    newColor.A = ColorDialog.Color.A;
                    newColor.B = ColorDialog.Color.B;
                    newColor.G = ColorDialog.Color.G;
                    newColor.R = ColorDialog.Color.R;
                    SetColor(newColor);
                }
            }
        }


        private void Auto_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Media.Color newColor = NoteManager.PickRandomNoteColor();
            SetColor(newColor);
        }

        private void ekThumbnail_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The cast expects the sender to be an ekThumbnail. Any other sender throws
            // InvalidCastException.
            SetColor(((ekThumbnail)sender).Color);
        }

        private void SetColor(System.Windows.Media.Color newColor)
        {
            // This is the single point where all three color handlers write the chosen font color
            // into the shared Preferences window.
            SharedHolder<Preferences>.Instance.SetComboBox_FontColor(newColor);
        }

        #endregion
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }

}
