/// <summary>
/// 便签板菜单类型
/// </summary>
public enum MemoMenuType
{
    Note,
    NoteTool,
    Memoboard,
    Help,
    MemoboardTool,
    Trash
}
