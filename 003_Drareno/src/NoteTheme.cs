/// <summary>
/// 便签样式的主题，由样式文件中的整数值转换而来
/// </summary>
public enum NoteTheme
{
}
