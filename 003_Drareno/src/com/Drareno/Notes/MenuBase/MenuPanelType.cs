/*
 * Two kinds of menu panel, Standard and Main, for the menu code.
 */
namespace com.Drareno.Notes.MenuBase
{
    public enum MenuPanelType
    {
        Standard,
        Main
    }
}
