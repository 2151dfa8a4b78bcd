/*
 * Plain data holders, mostly one per small table that NoteTable creates, with properties named
 * after that table's columns. TagModel alone matches no table: TagServer builds each one from the
 * distinct names in Note.Tag, and its ID is only the name's 1-based place in sorted order, so IDs
 * shift whenever a tag appears or disappears.
 */
namespace com.Drareno.Model
{
    /// <summary>
    /// A deletion-log row: Model is the log type's text, Value the comma-joined IDs.
    /// </summary>
    public class LogModel
    {
        public string Model { get; set; }
        public string Operation { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }

        public LogModel(string model, string operation, string value, string description)
        {
            Model = model;
            Operation = operation;
            Value = value;
            Description = description;
        }
    }

    public class LanguageModel
    {
        public int ID { get; set; }
        public string Language { get; set; }
        public bool IsDefault { get; set; }
    }

    public class FindinfoModel
    {
        public int ID { get; set; }
        public string Info { get; set; }

        public FindinfoModel(int id, string info)
        {
            ID = id;
            Info = info;
        }
    }

    public class DateTimeFormatModel
    {
        public int ID { get; set; }
        public string Format { get; set; }
        public bool IsDefault { get; set; }
        /// <summary>
        /// Separates time patterns from date patterns: default row 1 'yyyy-MM-dd' has false and row
        /// 2 'HH:mm:ss' has true, and both are IsDefault, so there is one default of each kind.
        /// </summary>
        public bool IsTimeFormat { get; set; }

        public DateTimeFormatModel(int id, string format, bool isDefault, bool isTimeFormat)
        {
            ID = id;
            Format = format;
            IsDefault = isDefault;
            IsTimeFormat = isTimeFormat;
        }
    }

    public class TagModel
    {
        public int ID { get; set; }
        public string Tag { get; set; }
    }

    /// <summary>
    /// A saved Google sign-in: the refresh token (as AuthorizationMgr encrypted it) for a user
    /// name and a kind ("GTask" or "GDrive").
    /// </summary>
    public class UserModelTokenModel
    {
        /// <summary>
        /// SQLite assigns this ID (AUTOINCREMENT) and never reuses it, so the highest ID for a user
        /// name and kind is the newest row, which GetEntity picks.
        /// </summary>
        public int ID { get; set; }
        public string UserName { get; set; }
        public string Token { get; set; }
        public string Kind { get; set; }

        public UserModelTokenModel(int id, string userName, string token, string kind)
        {
            ID = id;
            UserName = userName;
            Token = token;
            Kind = kind;
        }
    }
}
