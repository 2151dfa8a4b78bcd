/*
 * Sort menu for the memoboard. Each item calls NoteManager.SortBoardNotes with one SortType:
 * creation time, modification time, title or colour. The menu holds no state; which notes are
 * sorted and in what direction is decided in NoteManager.
 */
using System.Windows.Input;
using com.Drareno.Resource;
using com.Drareno.Model;
using com.Drareno.SqliteServer;
using com.Drareno.Notes.MenuBase;

namespace com.Drareno.Notes.MemoMenu
{
    /// <summary>
    /// 便签板排序菜单：按创建时间、修改时间、标题、颜色
    /// </summary>
    public sealed partial class MemoboardEdit : PopupEx
    {
        public MemoboardEdit()
        {
            InitializeComponent();
            SetI18N(SortCreateTimeItem);
            SetI18N(SortModifyTimeItem);
            SetI18N(SortTitleItem);
            SetI18N(SortColorItem);
        }

        private void SetI18N(ekMenuItem control)
        {
            control.Title = libLan.I18N(control, "menu.", string.Empty);
        }

        private void SortCreateTime_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The four handlers differ only in the SortType they pass.
            NoteManager.SortBoardNotes(SortType.CreateTime);
        }

        private void SortModifyTime_MouseUp(object sender, MouseButtonEventArgs e)
        {
            NoteManager.SortBoardNotes(SortType.ModifyTime);
        }

        private void SortTitle_MouseUp(object sender, MouseButtonEventArgs e)
        {
            NoteManager.SortBoardNotes(SortType.Title);
        }

        private void SortColor_MouseUp(object sender, MouseButtonEventArgs e)
        {
            NoteManager.SortBoardNotes(SortType.Color);
        }
    }
}
