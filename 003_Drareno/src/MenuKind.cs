/// <summary>
/// 便签右键菜单类型
/// </summary>
public enum MenuKind
{
    Note,
    Editor,
    Title,
    Ink
}
