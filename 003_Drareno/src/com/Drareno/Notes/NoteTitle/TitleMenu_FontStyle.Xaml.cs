/*
 * Popup menu with a single Italic item. The item applies italic style to the title box of the
 * shared Note, or to the NoteControl text box when no Note is held, and marks whichever target it
 * changed as modified. The label is localized at construction.
 */
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows;
using com.Drareno.Notes.MenuBase;

namespace com.Drareno.Notes.NoteTitle
{
    /// <summary>
    /// TitleMenu_FontStyle.xaml 的交互逻辑
    /// </summary>
    public sealed partial class TitleMenu_FontStyle : PopupEx
    {
        public TitleMenu_FontStyle()
        {
            InitializeComponent();

            InitLanguage();
        }

        private void InitLanguage()
        {
            InitLanguage(ItalicMenuItem);          
        }
        private void InitLanguage(ekMenuItem cm)
        {
            cm.Title = Resource.libLan.I18N(cm, "common.text.Customize", "");
        }


        /// <summary>
        /// There is no toggle here: repeated clicks leave the text italic, and nothing in this menu
        /// restores a normal style. The Note check comes first, and its return stops the
        /// NoteControl branch from also running.
        /// </summary>
        private void menuItalic_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (SharedHolder<Note>.Instance != null)
            {
                SharedHolder<Note>.Instance.TitleBox.FontStyle = FontStyles.Italic;
                SharedHolder<Note>.Instance.IsModified = true;
                return;
            }

            if (SharedHolder<NoteControl>.Instance != null)
            {
                SharedHolder<NoteControl>.Instance.m_textbox.FontStyle = FontStyles.Italic;
                // isDirty plays the same role for a NoteControl that IsModified plays for a Note:
                // it records an unsaved change.
                SharedHolder<NoteControl>.Instance.isDirty = true;
            }
        }
                protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

    }
}
