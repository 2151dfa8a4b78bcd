/*
 * Holds one note; its properties mirror the Note table's columns by name, with NoteType standing
 * for the Type column. Position and Size pair with TEXT columns, which match Position's "X,Y"
 * text, and NoteType and Tansparency pair with INTEGER columns, which match a Picklist's stored
 * Index; IsTrash marks a note that TagServer leaves out of the tag list.
 */
using System;
using com.Drareno.Utility;

namespace com.Drareno.Model
{
    public class NoteModel
    {
        public Guid ID { get; set; }
        public Guid PID { get; set; }
        public Position Position { get; set; }
        public string Title { get; set; }
        public TextboxStyle TitleFormat { get; set; }
        public string Content { get; set; }
        public string Rtf { get; set; }
        public string Style { get; set; }
        public NoteColor Color { get; set; }
        public Picklist NoteType { get; set; }
        public bool HasReminder { get; set; }
        public bool IsHidden { get; set; }
        public bool IsMini { get; set; }
        public bool IsTrash { get; set; }
        public bool IsTopmost { get; set; }
        public Position Size { get; set; }
        public Tag Tag { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime ModifyTime { get; set; }
        public Picklist Tansparency { get; set; }
        public double Tilt { get; set; }
        public int PIndex { get; set; }
        public bool IsLock { get; set; }
    }
}
