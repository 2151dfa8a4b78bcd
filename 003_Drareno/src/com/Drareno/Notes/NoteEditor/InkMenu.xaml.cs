/*
 * Right-click menu for an ink note: pen and eraser switch the InkCanvas editing mode, and clear
 * empties it. Only a desktop Note held in SharedHolder is acted on; with none held, each click
 * does nothing.
 */
using System.Windows.Controls;
using System.Windows.Input;
using com.Drareno.Resource;
using com.Drareno.Notes.MenuBase;

namespace com.Drareno.Notes.NoteEditor
{
    /// <summary>
    /// 手写便签右键菜单：画笔、橡皮擦、清除
    /// </summary>
    public sealed partial class InkMenu : PopupEx
    {
        public InkMenu()
        {
            InitializeComponent();
            SetI18N(PenItem);
            SetI18N(EraserItem);
            SetI18N(ClearItem);
        }

        private void SetI18N(ekMenuItem control)
        {
            control.Title = libLan.I18N(control, "menu.", string.Empty);
        }

        private void Pen_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (SharedHolder<Note>.Instance != null)
            {
                SharedHolder<Note>.Instance.InkBox.EditingMode = InkCanvasEditingMode.Ink;
            }
        }

        private void Eraser_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (SharedHolder<Note>.Instance != null)
            {
                // EraseByStroke removes each whole stroke the eraser touches, not parts of it.
                SharedHolder<Note>.Instance.InkBox.EditingMode = InkCanvasEditingMode.EraseByStroke;
            }
        }

        private void Clear_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (SharedHolder<Note>.Instance != null)
            {
                SharedHolder<Note>.Instance.InkBox.Strokes.Clear();
                // Clearing in code raises no StrokeCollected, so the note is marked modified by
                // hand.
                SharedHolder<Note>.Instance.IsModified = true;
            }
        }
    }
}
