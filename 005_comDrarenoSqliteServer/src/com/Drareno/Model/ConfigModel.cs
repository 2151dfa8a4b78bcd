using com.Drareno.Utility;

namespace com.Drareno.Model
{
    public class ConfigModel
    {
        public int ID { get; set; }
        public string Language { get; set; }
        public NoteColor MemoBgColor { get; set; }
        public string MemoBgImage { get; set; }
        public int MemoBgImageTileMode { get; set; }
        public bool IsShowRemind { get; set; }
        public bool AutoRun { get; set; }
        public string ReminderSound { get; set; }
        public bool IsRepeatSound { get; set; }
        public int SoundRepeatTimes { get; set; }
        public string ReminderSnooze { get; set; }
        /// <summary>1: new notes take NoteColor; 2: a random colour.</summary>
        public int NoteColorType { get; set; }
        public NoteColor NoteColor { get; set; }
        public Picklist Transparency { get; set; }
        public bool IsStayonTop { get; set; }
        /// <summary>1: new notes have an empty title; otherwise Title.</summary>
        public int TitleType { get; set; }
        public string Title { get; set; }
        public TextboxStyle TitleFormat { get; set; }
        /// <summary>1: new notes have an empty body; otherwise Body.</summary>
        public int BodyType { get; set; }
        public string Body { get; set; }
        public TextboxStyle BodyFormat { get; set; }
        public string NotepadDisplay { get; set; }
        public Position ToolsPosition { get; set; }
    }
}
