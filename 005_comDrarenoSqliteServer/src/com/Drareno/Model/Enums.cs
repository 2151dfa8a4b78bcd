namespace com.Drareno.Model
{
    /// <summary>
    /// CreateNewest..ModifyOldest order one board's notes by time; CreateTime, ModifyTime, Title
    /// and Color are the memoboard window's sort commands for the current board.
    /// </summary>
    public enum SortType
    {
        CreateNewest,
        CreateOldest,
        ModifyNewest,
        ModifyOldest,
        CreateTime,
        ModifyTime,
        Title,
        Color
    }

    public enum SearchType
    {
        TitleOrContentOrTag,
        Content,
        Tag,
        Title
    }

    /// <summary>
    /// The boards that are not rows of sys_Memoboard; PicklistServer gives each its fixed ID.
    /// </summary>
    public enum SpecialMemoType
    {
        Desktop,
        TopLevel,
        Memo,
        Folder,
        Daily,
        Reminder,
        Trash,
        GarbageBox,
        New,
        RecentlyUsed,
        Tasks,
        Search
    }

    public enum LogType
    {
        MemoboardDelete,
        NoteDelete,
        ReminderDelete
    }
}
