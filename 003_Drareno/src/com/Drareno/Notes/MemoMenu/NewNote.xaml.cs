/*
 * Menu for creating a note on the memoboard in a chosen colour. The colour is a random pick from
 * NoteManager, any colour from the WinForms colour dialog, or the colour of a clicked swatch
 * thumbnail. All three paths end in NoteManager.CreateNoteView with an empty second argument.
 */
using System.Windows.Input;
using com.Drareno.Resource;
using com.Drareno.Notes.MenuBase;

namespace com.Drareno.Notes.MemoMenu
{
    /// <summary>
    /// 便签板新建便签菜单：随机颜色、自定义颜色、色块
    /// </summary>
    public sealed partial class NewNote : PopupEx
    {
        public NewNote()
        {
            InitializeComponent();
            SetI18N(AutoColorButton);
            SetI18N(CustomColorButton);
        }

        private void SetI18N(ekMenuButton control)
        {
            // Both buttons get the same key text here, not the menu. prefix used by the other
            // menus. The text each receives depends on how libLan combines the control with that
            // key.
            control.Title = libLan.I18N(control, "common.text.Customize", string.Empty);
        }

        private void Auto_MouseUp(object sender, MouseButtonEventArgs e)
        {
            NoteManager.CreateNoteView(NoteManager.PickRandomNoteColor(), string.Empty);
        }

        private void Custom_MouseUp(object sender, MouseButtonEventArgs e)
        {
            using (System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog())
            {
                dialog.AllowFullOpen = true;
                // Cancel returns another DialogResult, so no note is made; the using block
                // disposes the dialog either way.
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // WinForms and WPF colours differ, so the channels are copied one by one.
                    System.Windows.Media.Color color = new System.Windows.Media.Color();
                    color.A = dialog.Color.A;
                    color.B = dialog.Color.B;
                    color.G = dialog.Color.G;
                    color.R = dialog.Color.R;
                    NoteManager.CreateNoteView(color, string.Empty);
                }
            }
        }

        private void ekThumbnail_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The sender is cast to ekThumbnail, so this handler must be wired only to thumbnail
            // swatches. Any other sender type throws InvalidCastException.
            NoteManager.CreateNoteView(((ekThumbnail)sender).Color, string.Empty);
        }
    }
}
