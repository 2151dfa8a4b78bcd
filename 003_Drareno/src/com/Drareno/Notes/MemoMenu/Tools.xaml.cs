/*
 * Tools menu shared by the memoboard toolbar and the tray: export, import, print and online sync.
 * Export, import and sync each open their own modal window. Printing collects note IDs from one
 * board and hands them to PrintNoteList in batch mode.
 */
using System;
using System.Windows.Input;
using com.Drareno.Model;
using com.Drareno.Resource;
using com.Drareno.SqliteServer;
using com.Drareno.Notes.MenuBase;
using com.Drareno.Notes.OnlineSync;

namespace com.Drareno.Notes.MemoMenu
{
    /// <summary>
    /// 工具菜单：导出、导入、打印、Google同步（便签板工具栏和托盘菜单共用）
    /// </summary>
    public sealed partial class Tools : PopupEx
    {
        public Tools()
        {
            InitializeComponent();
            SetI18N(ExportItem);
            SetI18N(ImportItem);
            SetI18N(PrintNotesItem);
            SetI18N(SyncItem);
        }

        private void SetI18N(ekMenuItem control)
        {
            control.Title = libLan.I18N(control, "menu.", string.Empty);
        }

        private void Export_MouseUp(object sender, MouseButtonEventArgs e)
        {
            new ExportMemo().ShowDialog();
        }

        private void Import_MouseUp(object sender, MouseButtonEventArgs e)
        {
            new ImportMemo().ShowDialog();
        }

        /// <summary>
        /// Prints every note of the memoboard's current board; while the memoboard is not open
        /// (from the tray), the desktop notes.
        /// </summary>
        private void Print_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Desktop is the fallback board. It is replaced only when the memoboard window is
            // loaded, so printing from the tray with that window closed prints the desktop notes.
            // With the window open on a board named Work, Work's notes are printed.
            Guid boardId = PicklistServer.GetSpecialMemoID(SpecialMemoType.Desktop);
            if (MemoboardManager.GetInstance().memoboardWindow.IsLoaded)
            {
                boardId = MemoboardManager.GetInstance().memoboardWindow.GetCurrentMemoboard().ID;
            }
            // Order matters: the IDs and batch mode are set before LoadNotes, which loads the
            // listed notes, and ShowDialog comes last.
            PrintNoteList print = new PrintNoteList();
            foreach (NoteModel model in new NoteServer().GMemoboardModelNotes(boardId))
            {
                print.NoteIds.Add(model.ID);
            }
            print.IsBatchMode = true;
            print.LoadNotes();
            print.ShowDialog();
        }

        private void Sync_MouseUp(object sender, MouseButtonEventArgs e)
        {
            new GoogleSync().ShowDialog();
        }
    }
}
