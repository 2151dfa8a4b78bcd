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
    /// Memo and Folder are TopLevel (the root of the memoboard tree); GarbageBox is Trash.
    /// </summary>
    public enum SpecialMemoType
    {
        Desktop,
        TopLevel,
        Memo = TopLevel,
        Folder = TopLevel,
        Daily,
        Reminder,
        Trash,
        GarbageBox = Trash,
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
