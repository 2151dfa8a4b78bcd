/*
 * Popup menu that selects all title text or inserts the current date, time, or both. Every handler
 * targets the shared Note's TitleBox when one is held, and falls back to the shared NoteControl's
 * m_textbox; when neither is held it does nothing. Insertions are done by assigning SelectedText,
 * so they replace any current selection and mark the target as modified. Select-all changes no
 * content and so sets no flag.
 */
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows;
using System;
using com.Drareno.Notes.MenuBase;

namespace com.Drareno.Notes.NoteTitle
{
    /// <summary>
    /// TitleMenu_More.xaml 的交互逻辑
    /// </summary>
    public sealed partial class TitleMenu_More : PopupEx
    {
        public TitleMenu_More()
        {
            InitializeComponent();

            InitLanguage();
        }

        private void InitLanguage()
        {
            InitLanguage(SelectAllItem);
            InitLanguage(DateItem);
            InitLanguage(TimeItem);
            InitLanguage(DateTimeItem);
        }
        private void InitLanguage(ekMenuItem cm)
        {
            cm.Title = Resource.libLan.I18N(cm, "common.text.Customize", "");
        }

        /// <summary>
        /// The SelectAll routed command is run with the text box as its target, so the box handles
        /// it exactly like the keyboard shortcut would.
        /// </summary>
        private void menuSelectAll_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (SharedHolder<Note>.Instance != null)
            {
                ApplicationCommands.SelectAll.Execute(null, SharedHolder<Note>.Instance.TitleBox);
                return;
            }

            if (SharedHolder<NoteControl>.Instance != null)
            {
                ApplicationCommands.SelectAll.Execute(null, SharedHolder<NoteControl>.Instance.m_textbox);
                return;
            }
        }

        private void menuDate_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (SharedHolder<Note>.Instance != null)
            {
                // Assigning SelectedText replaces the highlighted text, or inserts at the caret
                // when the selection is empty. The string uses the current culture's short date
                // pattern.
                SharedHolder<Note>.Instance.TitleBox.SelectedText = DateTime.Now.ToShortDateString();

                SharedHolder<Note>.Instance.IsModified = true;
                return;
            }

            if (SharedHolder<NoteControl>.Instance != null)
            {
                SharedHolder<NoteControl>.Instance.m_textbox.SelectedText = DateTime.Now.ToShortDateString();

                SharedHolder<NoteControl>.Instance.isDirty = true;
            }
        }
        private void menuTime_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (SharedHolder<Note>.Instance != null)
            {
                // Same insertion rule as the date item, using the current culture's short time
                // pattern.
                SharedHolder<Note>.Instance.TitleBox.SelectedText = DateTime.Now.ToShortTimeString();

                SharedHolder<Note>.Instance.IsModified = true;
                return;
            }

            if (SharedHolder<NoteControl>.Instance != null)
            {
                SharedHolder<NoteControl>.Instance.m_textbox.SelectedText = DateTime.Now.ToShortTimeString();

                SharedHolder<NoteControl>.Instance.isDirty = true;
            }
        }
        private void menuDateTime_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (SharedHolder<Note>.Instance != null)
            {
                // Date and time are joined by a single space, date first, each in the current
                // culture's short format.
                SharedHolder<Note>.Instance.TitleBox.SelectedText = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();

                SharedHolder<Note>.Instance.IsModified = true;
                return;
            }

            if (SharedHolder<NoteControl>.Instance != null)
            {
                SharedHolder<NoteControl>.Instance.m_textbox.SelectedText = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();

                SharedHolder<NoteControl>.Instance.isDirty = true;
            }
        }
                protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

    }
}
