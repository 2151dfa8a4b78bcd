/*
 * Sets up SQLite files for the program. Create runs the Tables script and then DefaultRows in one
 * command on the main database; IF NOT EXISTS, and INSERT OR IGNORE with fixed IDs, make that
 * repeatable, keeping existing tables and any default row already present, edited or not. ExportDB
 * writes the same schema into another file, and Vacuum compacts any file; through SQLiteHelper an
 * empty path means the main database.
 */
using System;
using System.Data;
using System.IO;
using com.Drareno.Utility;

namespace com.Drareno.SqliteServer
{
    /// <summary>
    /// Creates the database: every table the servers' SQL names, and in the main database the
    /// rows read before anything writes them.
    /// </summary>
    public class NoteTable
    {
        /// <summary>
        /// Made on the first Instance call; the class holds no other state, so its methods act the
        /// same on any instance.
        /// </summary>
        private static NoteTable instance;

        /// <summary>
        /// One script of ';'-separated statements, run by a single command. Log and UserToken use
        /// AUTOINCREMENT, so their IDs are never reused, and UserTokenServer relies on the highest
        /// ID being the newest token.
        /// </summary>
        private const string Tables =
            "CREATE TABLE IF NOT EXISTS Note (Id TEXT PRIMARY KEY, PId TEXT, Position TEXT, Title TEXT, TitleFormat TEXT, Content TEXT, Rtf TEXT, Style TEXT, Color TEXT, Type INTEGER, HasReminder BOOLEAN, IsHidden BOOLEAN, IsMini BOOLEAN, IsTrash BOOLEAN, IsTopmost BOOLEAN, Size TEXT, Tag TEXT, CreateTime DATETIME, ModifyTime DATETIME, Tansparency INTEGER, Tilt REAL, PIndex INTEGER, IsLock BOOLEAN);" +
            "CREATE TABLE IF NOT EXISTS sys_Memoboard (ID TEXT PRIMARY KEY, PID TEXT, Caption TEXT, MemoPostion TEXT, IsLock BOOLEAN, Createtime DATETIME, Updatetime DATETIME, IsDelete BOOLEAN NOT NULL DEFAULT 0);" +
            "CREATE TABLE IF NOT EXISTS Memoboard (ID INTEGER PRIMARY KEY, NoteID TEXT);" +
            "CREATE TABLE IF NOT EXISTS Reminder (ID TEXT PRIMARY KEY, NoteID TEXT, ReminderTime DATETIME, IsRepeat BOOLEAN, RepeatTime TEXT, RepeatType INTEGER, IsShowMessage BOOLEAN, EarlierTime TEXT, IsSnooze BOOLEAN, SnoozeReminderTime DATETIME, IsPlaySound BOOLEAN, Sound TEXT, IsRepeatSound BOOLEAN, SoundRepeatTimes INTEGER, IsLaunch BOOLEAN, Launch TEXT, IsTrash BOOLEAN, CreateTime DATETIME, ModifyTime DATETIME);" +
            "CREATE TABLE IF NOT EXISTS Config (ID INTEGER PRIMARY KEY, Language TEXT NOT NULL, MemoBgColor TEXT NOT NULL, MemoBgImage TEXT NOT NULL, MemoBgImageTileMode INTEGER NOT NULL, IsShowRemind BOOLEAN NOT NULL, AutoRun BOOLEAN NOT NULL, ReminderSound TEXT NOT NULL, IsRepeatSound BOOLEAN NOT NULL, SoundRepeatTimes INTEGER NOT NULL, ReminderSnooze TEXT NOT NULL, NoteColorType INTEGER NOT NULL, NoteBgColor TEXT NOT NULL, Transparency INTEGER NOT NULL, IsStayonTop BOOLEAN NOT NULL, TitleType INTEGER NOT NULL, Title TEXT NOT NULL, TitleFormat TEXT NOT NULL, BodyType INTEGER NOT NULL, Body TEXT NOT NULL, BodyFormat TEXT NOT NULL, NotepadDisplay TEXT NOT NULL, ToolsPosition TEXT NOT NULL, IsShowDesktopNotes BOOLEAN NOT NULL);" +
            "CREATE TABLE IF NOT EXISTS Hotkey (ID INTEGER PRIMARY KEY, HotkeyTypeID INTEGER NOT NULL, Action TEXT, Hotkey TEXT, HotkeyCode TEXT NOT NULL);" +
            "CREATE TABLE IF NOT EXISTS Log (ID INTEGER PRIMARY KEY AUTOINCREMENT, Model TEXT, Operation TEXT, Value TEXT, Description TEXT);" +
            "CREATE TABLE IF NOT EXISTS Findinfo (ID INTEGER PRIMARY KEY, Info TEXT);" +
            "CREATE TABLE IF NOT EXISTS DateTimeFormat (ID INTEGER PRIMARY KEY, Format TEXT, IsDefault BOOLEAN, IsTimeFormat BOOLEAN);" +
            "CREATE TABLE IF NOT EXISTS Language (ID INTEGER PRIMARY KEY, Language TEXT, IsDefault BOOLEAN);" +
            "CREATE TABLE IF NOT EXISTS User (ID INTEGER PRIMARY KEY, Password TEXT);" +
            "CREATE TABLE IF NOT EXISTS UserToken (ID INTEGER PRIMARY KEY AUTOINCREMENT, UserName TEXT, Token TEXT, Kind TEXT);";

        // Hotkeys 1-6: open the memoboard, new note, show/hide note footers, hide all notes,
        // show all notes, activate all notes. HotkeyCode holds WPF Key names joined by '+'.
        private const string DefaultRows =
            "INSERT OR IGNORE INTO Config VALUES (1, '', '#FFFFFFFF', '', 0, 1, 0, '', 0, 1, '5', 1, '#FFFFF59D', 2, 0, 1, '', '', 1, '', '', 'left', '', 1);" +
            "INSERT OR IGNORE INTO Hotkey VALUES (1, 1, 'OpenMemoboard', 'Ctrl + Alt + M', 'LeftCtrl+LeftAlt+M');" +
            "INSERT OR IGNORE INTO Hotkey VALUES (2, 1, 'NewNote', 'Ctrl + Alt + N', 'LeftCtrl+LeftAlt+N');" +
            "INSERT OR IGNORE INTO Hotkey VALUES (3, 1, 'ShowHideFooter', 'Ctrl + Alt + F', 'LeftCtrl+LeftAlt+F');" +
            "INSERT OR IGNORE INTO Hotkey VALUES (4, 1, 'HideAllNotes', 'Ctrl + Alt + H', 'LeftCtrl+LeftAlt+H');" +
            "INSERT OR IGNORE INTO Hotkey VALUES (5, 1, 'ShowAllNotes', 'Ctrl + Alt + S', 'LeftCtrl+LeftAlt+S');" +
            "INSERT OR IGNORE INTO Hotkey VALUES (6, 1, 'ActivateAllNotes', 'Ctrl + Alt + A', 'LeftCtrl+LeftAlt+A');" +
            "INSERT OR IGNORE INTO Language VALUES (1, 'en-US', 1);" +
            "INSERT OR IGNORE INTO DateTimeFormat VALUES (1, 'yyyy-MM-dd', 1, 0);" +
            "INSERT OR IGNORE INTO DateTimeFormat VALUES (2, 'HH:mm:ss', 1, 1);";

        public static NoteTable Instance()
        {
            if (instance == null)
            {
                instance = new NoteTable();
            }
            return instance;
        }

        /// <summary>Creates the main database's missing tables and default rows.</summary>
        public void Create()
        {
            // CreateDirectory does nothing for an existing folder; SQLite creates a missing
            // database file but not a missing folder, so this must come first.
            Directory.CreateDirectory(AppFilePath.DBPath);
            // Tables precedes DefaultRows in the script so each INSERT finds its table; the Config
            // row gives all 24 columns because each is NOT NULL without a default.
            SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(), CommandType.Text, Tables + DefaultRows);
        }

        public int UpdateToolbarPostion(Position position)
        {
            return new ConfigServer().UpdateToolsPosition(position);
        }

        /// <summary>Makes filepath a new, empty database with the same tables.</summary>
        public void ExportDB(string filepath)
        {
            // Deleting first is what makes the result empty: with IF NOT EXISTS, tables left in an
            // old file would keep their rows.
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }
            // Only Tables runs here, so the new file has no Config, Hotkey, Language or
            // DateTimeFormat rows until something writes them.
            SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(filepath), CommandType.Text, Tables);
        }

        public static void Vacuum(string filepath)
        {
            // VACUUM rebuilds the file to reclaim the space of deleted rows; SQLite refuses it
            // inside a transaction, and this call opens a fresh connection with none.
            SQLiteHelper.ExecuteNonQuery(SQLiteHelper.GetConnectionStr(filepath), CommandType.Text, "VACUUM");
        }
    }
}
