/*
 * String constants used as key parts for localised note texts. Common and PicklistNoteType hold
 * the same value, so code using either one reaches the same option list.
 */
namespace com.Drareno.Notes
{
    /// <summary>
    /// 便签的多语言键名部分
    /// </summary>
    public static class I18N
    {
        public const string None = "";
        public const string MaximizeWindow = "MaximizeWindow";
        public const string MinimalWindow = "MinimalWindow";
        public const string UnLock = "UnLock";
        public const string SwitchToHandScript = "SwitchToHandScript";
        public const string SwitchToRtfText = "SwitchToRtfText";

        /// <summary>
        /// 便签类型的选项列表，与 NoteServer 读回时的 ("Type", "Type") 相同
        /// </summary>
        public const string Common = "Type";
        public const string PicklistNoteType = "Type";
    }
}
