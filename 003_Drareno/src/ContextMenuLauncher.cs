/*
 * Opens one of four context menus chosen by kind, each set up the same way: transparency allowed,
 * the given placement mode and the target as anchor, then shown for the owner. Any other kind does
 * nothing.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

public sealed class ContextMenuLauncher
{
    /// <summary>
    /// 按菜单类型弹出右键菜单
    /// </summary>
    public static void ShowContextMenu<T>(T owner, object target, PlacementMode placement, MenuKind kind)
    {
        // The branches are checked in order, and each creates a new menu instance per call, so no
        // menu state carries over from one opening to the next.
        if (kind == MenuKind.Note)
        {
            com.Drareno.Notes.NoteMenus.NoteMenu menu = new com.Drareno.Notes.NoteMenus.NoteMenu();
            menu.AllowsTransparency = true;
            menu.Placement = placement;
            // The cast throws InvalidCastException when target is not a UIElement, so callers must
            // pass a visual element as the anchor.
            menu.PlacementTarget = (UIElement)target;
            menu.ShowMenu<T>(owner);
        }
        else if (kind == MenuKind.Editor)
        {
            com.Drareno.Notes.NoteEditor.EditorMenu menu = new com.Drareno.Notes.NoteEditor.EditorMenu();
            menu.AllowsTransparency = true;
            menu.Placement = placement;
            menu.PlacementTarget = (UIElement)target;
            menu.ShowMenu<T>(owner);
        }
        else if (kind == MenuKind.Title)
        {
            com.Drareno.Notes.NoteTitle.TitleMenu menu = new com.Drareno.Notes.NoteTitle.TitleMenu();
            menu.AllowsTransparency = true;
            menu.Placement = placement;
            menu.PlacementTarget = (UIElement)target;
            menu.ShowMenu<T>(owner);
        }
        else if (kind == MenuKind.Ink)
        {
            com.Drareno.Notes.NoteEditor.InkMenu menu = new com.Drareno.Notes.NoteEditor.InkMenu();
            menu.AllowsTransparency = true;
            menu.Placement = placement;
            menu.PlacementTarget = (UIElement)target;
            menu.ShowMenu<T>(owner);
        }
    }
}
