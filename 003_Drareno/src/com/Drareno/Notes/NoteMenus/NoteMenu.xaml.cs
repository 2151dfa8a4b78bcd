/*
 * Operations menu for one note, built with a transparency submenu and localized item titles. Each
 * click finds its target in SharedHolder, trying the desktop Note first and then the board's
 * NoteControl, and hands the work to DesktopNotesManager, a dialog or the note's own handler; with
 * neither held, nothing happens. Locking acts only on desktop notes.
 */
using System;
using System.Windows.Input;
using com.Drareno.Resource;
using com.Drareno.Notes.MenuBase;

namespace com.Drareno.Notes.NoteMenus
{
    /// <summary>
    /// 便签操作菜单：透明度、提醒、标签、锁定、打印、删除
    /// </summary>
    public sealed partial class NoteMenu : PopupEx
    {
        public NoteMenu()
        {
            InitializeComponent();
            // The transparency item opens a Tansparency submenu; the other items act on click.
            TansparencyItem.SubMenu = new Tansparency();
            SetI18N(TansparencyItem);
            SetI18N(ReminderItem);
            SetI18N(TagsItem);
            SetI18N(LockItem);
            SetI18N(PrintItem);
            SetI18N(DeleteItem);
        }

        private void SetI18N(ekMenuItem control)
        {
            control.Title = libLan.I18N(control, "menu.", string.Empty);
        }

        private void Reminder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (SharedHolder<Note>.Instance != null)
            {
                // The return keeps a board note from also being handled when both holders are set.
                DesktopNotesManager.GetInstance().ShowReminderSetting(SharedHolder<Note>.Instance);
                return;
            }
            if (SharedHolder<NoteControl>.Instance != null)
            {
                // A board note gets the reminder settings centred on the memo board instead.
                DesktopNotesManager.GetInstance().CenterReminderSettingOnMemoboard(SharedHolder<NoteControl>.Instance);
            }
        }

        private void Tags_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (SharedHolder<Note>.Instance != null)
            {
                DesktopNotesManager.GetInstance().CenterWindowOnNote(SharedHolder<Note>.Instance, new AssignTags());
                return;
            }
            if (SharedHolder<NoteControl>.Instance != null)
            {
                // A fresh AssignTags window is made on each click, centred on the board note.
                DesktopNotesManager.GetInstance().CenterWindowOnNoteControl(SharedHolder<NoteControl>.Instance, new AssignTags());
            }
        }

        /// <summary>
        /// Locks a desktop note, or asks for the password to unlock a locked one, as its lock button
        /// does; that button shows only once the note is locked.
        /// </summary>
        private void Lock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (SharedHolder<Note>.Instance != null)
            {
                SharedHolder<Note>.Instance.OnLockClicked(null, null);
            }
        }

        /// <summary>
        /// Prints the one note this menu belongs to.
        /// </summary>
        private void Print_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Stays Guid.Empty only until a holder supplies the ID; with no holder the method
            // returns before printing.
            Guid noteId = Guid.Empty;
            if (SharedHolder<Note>.Instance != null)
            {
                noteId = SharedHolder<Note>.Instance.NoteInfo.ID;
            }
            else if (SharedHolder<NoteControl>.Instance != null)
            {
                noteId = SharedHolder<NoteControl>.Instance.NoteInfo.ID;
            }
            else
            {
                return;
            }
            PrintNoteList print = new PrintNoteList();
            print.NoteId = noteId;
            // Single-note mode for this ID; notes are loaded before the modal dialog opens.
            print.IsBatchMode = false;
            print.LoadNotes();
            print.ShowDialog();
        }

        private void Delete_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (SharedHolder<Note>.Instance != null)
            {
                SharedHolder<Note>.Instance.OnDeleteClicked(null, null);
                return;
            }
            if (SharedHolder<NoteControl>.Instance != null)
            {
                // The trash handler gets the board note's own trash button as sender and null
                // event args, which it does not read.
                SharedHolder<NoteControl>.Instance.toolTrash_MouseLeftButtonDown(SharedHolder<NoteControl>.Instance.btnCloseToTrash, null);
            }
        }
    }
}
