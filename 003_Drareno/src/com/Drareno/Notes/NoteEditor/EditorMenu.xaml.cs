/*
 * Right-click menu for a note's rich-text body. The constructor sets each item's Title from libLan
 * with the "menu." prefix; each click then acts on the ContentBox of the note held in
 * SharedHolder, checking the desktop Note before the board's NoteControl. Cut, copy, paste and
 * select all go through WPF's standard ApplicationCommands, and the date item writes text at the
 * caret.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using com.Drareno.Resource;
using com.Drareno.Notes.MenuBase;

namespace com.Drareno.Notes.NoteEditor
{
    /// <summary>
    /// 便签内容右键菜单：剪切、复制、粘贴、全选、插入日期时间
    /// </summary>
    public sealed partial class EditorMenu : PopupEx
    {
        public EditorMenu()
        {
            InitializeComponent();
            SetI18N(CutItem);
            SetI18N(CopyItem);
            SetI18N(PasteItem);
            SetI18N(SelectAllItem);
            SetI18N(DateTimeItem);
        }

        private void SetI18N(ekMenuItem control)
        {
            control.Title = libLan.I18N(control, "menu.", string.Empty);
        }

        /// <summary>
        /// The content box of the note this menu belongs to, or null when none is held.
        /// </summary>
        private RichTextBox ContentBox()
        {
            if (SharedHolder<Note>.Instance != null)
            {
                return SharedHolder<Note>.Instance.ContentBox;
            }
            if (SharedHolder<NoteControl>.Instance != null)
            {
                return SharedHolder<NoteControl>.Instance.ContentBox;
            }
            // Null when neither holder has an instance; DateTime_MouseUp checks for it before
            // writing.
            return null;
        }

        private void Cut_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ApplicationCommands.Cut.Execute(null, ContentBox());
        }

        private void Copy_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ApplicationCommands.Copy.Execute(null, ContentBox());
        }

        private void Paste_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ApplicationCommands.Paste.Execute(null, ContentBox());
        }

        private void SelectAll_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ApplicationCommands.SelectAll.Execute(null, ContentBox());
        }

        /// <summary>
        /// Same text as the editor's Ctrl+D; the box's TextChanged marks the note changed.
        /// </summary>
        private void DateTime_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (ContentBox() != null)
            {
                // Inserts into the run at the caret the short date and short time of the current
                // culture, joined by one space.
                ContentBox().CaretPosition.InsertTextInRun(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
            }
        }
    }
}
