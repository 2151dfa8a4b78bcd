/*
 * Provides the popup menu for the note background color. After localizing its two buttons, it
 * offers a Windows Forms color dialog, a random note color, or a clicked thumbnail. Each handler
 * writes the chosen color straight into the brush behind the shared Preferences instance's
 * LsRectangle.
 */
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media.Animation;
using H.NotifyIcon;
using com.Drareno.Notes.MenuBase;

namespace com.Drareno.Notes.PreferencesMenu
{
    /// <summary>
    /// 便签背景颜色菜单
    /// </summary>
    public partial class NoteColor : PopupEx
    {
        public NoteColor()
        {
            this.InitializeComponent();
            // The named buttons exist only after InitializeComponent, so the order matters.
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
            // The title comes from a lookup keyed on the button and "title", with an empty string
            // as the default.
            e.Title = com.Drareno.Resource.libLan.I18N(e, "title", string.Empty);
        }

        #endregion

        #region  Color

        private void ekMenuButton_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            using (System.Windows.Forms.ColorDialog ColorDialog = new System.Windows.Forms.ColorDialog())
            {
                ColorDialog.AllowFullOpen = true;
                // If the dialog is cancelled, the background is left unchanged.
                if (ColorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The channels, alpha included, are copied from the System.Drawing color into
                    // a WPF color.
                    System.Windows.Media.Color newColor = new System.Windows.Media.Color();
                    newColor.A = ColorDialog.Color.A;
                    newColor.B = ColorDialog.Color.B;
                    newColor.G = ColorDialog.Color.G;
                    newColor.R = ColorDialog.Color.R;
                    ((System.Windows.Media.SolidColorBrush)SharedHolder<Preferences>.Instance.LsRectangle.Background).Color = newColor;
                }
            }
        }


        private void Auto_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The random color is applied directly rather than through a shared helper.
            System.Windows.Media.Color newColor = NoteManager.PickRandomNoteColor();
            ((System.Windows.Media.SolidColorBrush)SharedHolder<Preferences>.Instance.LsRectangle.Background).Color = newColor;
        }

        private void ekThumbnail_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ((System.Windows.Media.SolidColorBrush)SharedHolder<Preferences>.Instance.LsRectangle.Background).Color = ((ekThumbnail)sender).Color;
        }

        #endregion
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }


    }

}
