/*
 * Popup menu that sets the foreground colour of the active title text box. A colour comes from one
 * of three sources: the Windows Forms colour dialog, a random note colour from NoteManager, or the
 * clicked thumbnail. All three go through SetColor. SetColor paints the title box of the shared
 * Note if one is held, and otherwise the text box of the shared NoteControl, then flags that
 * target as modified. Button labels are localized once, at construction.
 */
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows;
using com.Drareno.Notes.MenuBase;

namespace com.Drareno.Notes.NoteTitle
{
    /// <summary>
    /// TitleMenu_FontColor.xaml 的交互逻辑
    /// </summary>
    public sealed partial class TitleMenu_FontColor : PopupEx
    {
        public TitleMenu_FontColor()
        {
            // InitializeComponent must run first, because the buttons that InitLanguage labels are
            // created when the XAML loads.
            InitializeComponent();

            InitLanguage();
        }

        private void InitLanguage()
        {
            InitLanguage(AutoColorButton);
            InitLanguage(CustomColorButton);
        }
        private void InitLanguage(ekMenuButton cm)
        {
            cm.Title = Resource.libLan.I18N(cm, "common.text.Customize", "");
        }

        private void ekMenuButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The using block disposes the dialog whether or not a colour was picked; Cancel
            // leaves the colour unchanged.
            using (System.Windows.Forms.ColorDialog objDialog = new System.Windows.Forms.ColorDialog())
            {
                objDialog.AllowFullOpen = true;
                if (objDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    System.Windows.Media.Color c;
                    // A new Color starts with every channel at zero, including alpha, so all four
                    // channels must be copied; skipping A would give a fully transparent brush.
                    // For example, opaque red (A=255, R=255, G=0, B=0) comes across unchanged.
                    c = new System.Windows.Media.Color();
                    c.A = objDialog.Color.A;
                    c.B = objDialog.Color.B;
                    c.G = objDialog.Color.G;
                    c.R = objDialog.Color.R;

                    SetColor(c);
                }
            }
        }

        private void Auto_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Colour choice is left to NoteManager.PickRandomNoteColor; each click may give a
            // different colour.
            System.Windows.Media.Color c = NoteManager.PickRandomNoteColor();
            SetColor(c);
        }

        private void ekThumbnail_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The cast assumes this handler is attached only to ekThumbnail elements; any other
            // sender would throw InvalidCastException.
            SetColor(((ekThumbnail)sender).Color);
        }

        /// <summary>
        /// A held Note takes precedence, and the early return keeps a NoteControl that is also held
        /// from being recoloured too. If neither is held, nothing happens. Each call builds a fresh
        /// SolidColorBrush.
        /// </summary>
        private void SetColor(System.Windows.Media.Color c)
        {
            if (SharedHolder<Note>.Instance != null)
            {
                SharedHolder<Note>.Instance.TitleBox.Foreground = new System.Windows.Media.SolidColorBrush(c);

                // Setting IsModified makes the colour change count as an unsaved edit of the note.
                SharedHolder<Note>.Instance.IsModified = true;
                return;
            }

            if (SharedHolder<NoteControl>.Instance != null)
            {
                SharedHolder<NoteControl>.Instance.m_textbox.Foreground = new System.Windows.Media.SolidColorBrush(c);

                SharedHolder<NoteControl>.Instance.isDirty = true;
            }
        }
                protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

    }
}
