using System.Windows.Input;
using com.Drareno.Model;
using com.Drareno.Resource;
using com.Drareno.SqliteServer;
using com.Drareno.Notes.MenuBase;

namespace com.Drareno.Notes.MemoMenu
{
    /// <summary>
    /// 回收站菜单：还原、清空回收站
    /// </summary>
    public sealed partial class Trash : PopupEx
    {
        public Trash()
        {
            InitializeComponent();
            SetI18N(RestoreItem);
            SetI18N(EmptyItem);
        }

        private void SetI18N(ekMenuItem control)
        {
            control.Title = libLan.I18N(control, "menu.", string.Empty);
        }

        /// <summary>
        /// Takes every note in the trash out of it.
        /// </summary>
        private void Restore_MouseUp(object sender, MouseButtonEventArgs e)
        {
            NoteServer noteServer = new NoteServer();
            foreach (NoteModel model in noteServer.GetTrashNotes())
            {
                noteServer.UpdateIsTrash(false, model.ID);
            }
            NoteManager.LoadSpecialMemoNotes(SpecialMemoType.Trash);
        }

        private void Empty_MouseUp(object sender, MouseButtonEventArgs e)
        {
            new NoteServer().DeleteTrashNotes();
            NoteManager.LoadSpecialMemoNotes(SpecialMemoType.Trash);
        }
    }
}
