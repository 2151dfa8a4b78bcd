/*
 * Creates, loads and arranges notes, either as desktop windows or as controls on the memo board
 * canvas. A new note gets a model built from configuration or from a style profile, and that model
 * is inserted into the database before the view loads it. Existing notes are read through
 * NoteServer. Each board control is wired to the board window's selection callback and registered
 * with the board manager. Board views clear the canvas, reset the arrangement, recompute positions
 * in list order and add each note between BeginInit and EndInit.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using com.Drareno.Model;
using com.Drareno.Notes;
using com.Drareno.SqliteServer;
using com.Drareno.Utility;

public sealed class NoteManager
{
    /// <summary>
    /// Candidate colour strings for PickRandomNoteColor; each must be text ColorConverter can
    /// parse, or the conversion there throws.
    /// </summary>
    private static string[] noteColors = new string[]
    {
        StringDecoder.DecodeString(-1921274438),
        StringDecoder.DecodeString(-1921274552),
        StringDecoder.DecodeString(-1921274530),
        StringDecoder.DecodeString(-1921274516),
        StringDecoder.DecodeString(-1921274510),
        StringDecoder.DecodeString(-1921274624),
        StringDecoder.DecodeString(-1921274602)
    };

    /// <summary>
    /// 在桌面上新建便签
    /// </summary>
    public static Note CreateNote(System.Windows.Media.Color color, string tag)
    {
        // Default body text and format go into the content box before the model is loaded, while
        // the stored model itself starts with empty Content and Rtf; the size comes from the new
        // window's Width and Height.
        Note note = new Note();
        Guid desktopMemoId = PicklistServer.GetSpecialMemoID(SpecialMemoType.Desktop);
        ApplyDefaultBody(note.ContentBox);
        note.LoadModel(CreateNoteModel(desktopMemoId, true, color, tag, note.Width, note.Height));
        DesktopNotesManager.GetInstance().AddNote(note);
        // The note is registered with the desktop manager, then shown and activated, so the new
        // window takes focus.
        note.Show();
        note.Activate();
        return note;
    }

    /// <summary>
    /// 在当前便签板上新建便签
    /// </summary>
    public static NoteControl CreateNoteView(System.Windows.Media.Color color, string tag)
    {
        NoteControl noteControl = new NoteControl();
        // Requires the memo board window to exist and have a current board; that board's ID
        // becomes the new note's parent ID.
        Guid memoboardId = MemoboardManager.GetInstance().memoboardWindow.GetCurrentMemoboard().ID;
        Canvas canvas = MemoboardManager.GetInstance().memoboardWindow.NoteCanvas;
        ApplyDefaultBody(noteControl.ContentBox);
        noteControl.LoadModel(CreateNoteModel(memoboardId, true, color, tag, noteControl.Width, noteControl.Height));
        canvas.Children.Add(noteControl);
        // Selecting the note calls back into the board window's selection method, the same wiring
        // AddNoteToCanvas uses.
        noteControl.SelectedCallback = new NoteControl.SelectedHandler(MemoboardManager.GetInstance().memoboardWindow.SelectNoteControl);
        MemoboardManager.GetInstance().AddNote(noteControl);
        noteControl.FocusContent();
        return noteControl;
    }

    private static void ApplyDefaultBody(RichTextBox richTextBox)
    {
        ConfigProvider config = ConfigProvider.GetInstance();
        // LoadConfigModel rereads the database on every call, so this method queries up to three
        // times; BodyType 1 appends no default text, but the body format is applied in either
        // case.
        if (config.LoadConfigModel().BodyType != 1)
        {
            richTextBox.AppendText(config.LoadConfigModel().Body);
        }
        config.LoadConfigModel().BodyFormat.SetStyle(richTextBox);
    }

    private static NoteModel CreateNoteModel(Guid memoboardId, bool useColor, System.Windows.Media.Color color, string tag, double width, double height)
    {
        ConfigProvider config = ConfigProvider.GetInstance();
        NoteModel model = new NoteModel();
        // TitleType 1 gives an empty title; any other value uses the configured title text.
        if (config.LoadConfigModel().TitleType == 1)
        {
            model.Title = string.Empty;
        }
        else
        {
            model.Title = config.LoadConfigModel().Title;
        }
        model.TitleFormat = config.LoadConfigModel().TitleFormat;
        model.Content = string.Empty;
        model.Rtf = string.Empty;
        model.Tag = new Tag(tag);
        model.PID = memoboardId;
        model.ID = GUIDEx.Get();
        Guid desktopMemoId = PicklistServer.GetSpecialMemoID(SpecialMemoType.Desktop);
        // Desktop notes take the desktop manager's next position; board notes ask the board
        // window, which must exist at that point.
        if (memoboardId == desktopMemoId)
        {
            model.Position = DesktopNotesManager.GetInstance().NextNotePosition();
        }
        else
        {
            model.Position = MemoboardManager.GetInstance().memoboardWindow.GetNewNotePosition();
        }
        model.Size = new Position(width, height);
        model.Style = StringDecoder.DecodeString(-1921284480);
        model.NoteType = PicklistServer.GPicklistModel(1, StringDecoder.DecodeString(-1921284521), StringDecoder.DecodeString(-1921284518));
        model.IsTrash = false;
        model.IsMini = false;
        model.IsHidden = false;
        model.HasReminder = false;
        model.IsTopmost = config.LoadConfigModel().IsStayonTop;
        // With useColor true the caller's colour is used; otherwise NoteColorType 1 takes the
        // configured colour, 2 takes a random one from noteColors, and any other value leaves
        // Color at the model's default.
        if (useColor)
        {
            model.Color = new NoteColor(color);
        }
        else if (config.LoadConfigModel().NoteColorType == 1)
        {
            model.Color = config.LoadConfigModel().NoteColor;
        }
        else if (config.LoadConfigModel().NoteColorType == 2)
        {
            model.Color = new NoteColor(PickRandomNoteColor());
        }
        model.Tansparency = config.LoadConfigModel().Transparency;
        model.Tilt = 0;
        model.IsLock = false;
        // The model is inserted into the database before it is returned, so the note is stored
        // before any view loads it.
        NoteServer noteServer = new NoteServer();
        noteServer.Insert(model);
        return model;
    }

    /// <summary>
    /// 按样式在桌面上新建便签
    /// </summary>
    public static Note CreateNoteFromProfile(NoteProfile profile)
    {
        // Unlike CreateNote, no default body is applied and the window is shown without Activate.
        Note note = new Note();
        Guid desktopMemoId = PicklistServer.GetSpecialMemoID(SpecialMemoType.Desktop);
        note.LoadModel(CreateNoteModel(desktopMemoId, profile, note.Width, note.Height));
        DesktopNotesManager.GetInstance().AddNote(note);
        note.Show();
        return note;
    }

    /// <summary>
    /// 按样式在当前便签板上新建便签
    /// </summary>
    public static NoteControl CreateNoteViewFromProfile(NoteProfile profile)
    {
        NoteControl noteControl = new NoteControl();
        Guid memoboardId = MemoboardManager.GetInstance().memoboardWindow.GetCurrentMemoboard().ID;
        Canvas canvas = MemoboardManager.GetInstance().memoboardWindow.NoteCanvas;
        noteControl.LoadModel(CreateNoteModel(memoboardId, profile, noteControl.Width, noteControl.Height));
        canvas.Children.Add(noteControl);
        noteControl.SelectedCallback = new NoteControl.SelectedHandler(MemoboardManager.GetInstance().memoboardWindow.SelectNoteControl);
        MemoboardManager.GetInstance().AddNote(noteControl);
        noteControl.FocusContent();
        return noteControl;
    }

    private static NoteModel CreateNoteModel(Guid memoboardId, NoteProfile profile, double width, double height)
    {
        // Profile-based models ignore the configuration: empty title with an empty-string
        // TitleFormat, an empty tag, the profile's colour and style, not topmost, and a fixed
        // transparency picklist entry.
        NoteModel model = new NoteModel();
        model.Title = string.Empty;
        model.TitleFormat = new TextboxStyle(string.Empty);
        model.Content = string.Empty;
        model.Rtf = string.Empty;
        model.Tag = new Tag();
        model.PID = memoboardId;
        model.Color = new NoteColor(profile.GetColor());
        Guid desktopMemoId = PicklistServer.GetSpecialMemoID(SpecialMemoType.Desktop);
        if (memoboardId == desktopMemoId)
        {
            model.Position = DesktopNotesManager.GetInstance().NextNotePosition();
        }
        else
        {
            model.Position = MemoboardManager.GetInstance().memoboardWindow.GetNewNotePosition();
        }
        model.ID = GUIDEx.Get();
        model.Size = new Position(width, height);
        model.Style = profile.GetStyle();
        model.NoteType = PicklistServer.GPicklistModel(1, StringDecoder.DecodeString(-1921284521), StringDecoder.DecodeString(-1921284518));
        model.IsTrash = false;
        model.IsMini = false;
        model.IsHidden = false;
        model.HasReminder = false;
        model.IsTopmost = false;
        model.Tansparency = new Picklist(2, StringDecoder.DecodeString(-1921283647), StringDecoder.DecodeString(-1921283628));
        model.Tilt = 0;
        model.IsLock = false;
        NoteServer noteServer = new NoteServer();
        noteServer.Insert(model);
        return model;
    }

    /// <summary>
    /// 在桌面上显示便签
    /// </summary>
    public static void ShowNote(NoteModel model, bool show)
    {
        Note note = new Note();
        note.LoadModel(model);
        DesktopNotesManager.GetInstance().AddNote(note);
        // A hidden note, or any note when show is false, is still shown once at opacity 0 and then
        // hidden, so the window gets created without being seen; its original opacity is then
        // restored.
        if (!model.IsHidden && show)
        {
            note.Show();
            note.Activate();
        }
        else
        {
            double opacity = note.Opacity;
            note.Opacity = 0;
            note.Show();
            note.Visibility = Visibility.Hidden;
            note.Opacity = opacity;
        }
        // IsLoading is cleared only after the window has been shown or hidden.
        note.IsLoading = false;
    }

    /// <summary>
    /// 显示全部桌面便签
    /// </summary>
    public static void ShowDesktopNotes()
    {
        NoteServer noteServer = new NoteServer();
        List<NoteModel> models = noteServer.GMemoboardModelNotes(PicklistServer.GetSpecialMemoID(SpecialMemoType.Desktop));
        // The show-desktop setting is read once and applied to every desktop note; when it is
        // false, all of them load hidden.
        bool show = new ConfigServer().GetIsShowDesktopNotes();
        foreach (NoteModel model in models)
        {
            ShowNote(model, show);
        }
    }

    public static void ShowNoteById(Guid id)
    {
        // Passes show as true regardless of the global setting, though a note whose IsHidden is
        // set still loads hidden.
        NoteModel model = new NoteServer().GetEntity(id);
        ShowNote(model, true);
    }

    /// <summary>
    /// 把便签加到便签板画布上
    /// </summary>
    public static void AddNoteToCanvas(NoteModel model, Canvas canvas, bool isEditable)
    {
        NoteControl noteControl = new NoteControl();
        noteControl.IsEditable = isEditable;
        // The control joins the canvas before LoadModel, whereas the creation methods load the
        // model first and add the control afterwards.
        canvas.Children.Add(noteControl);
        noteControl.LoadModel(model);
        noteControl.SelectedCallback = new NoteControl.SelectedHandler(MemoboardManager.GetInstance().memoboardWindow.SelectNoteControl);
        MemoboardManager.GetInstance().AddNote(noteControl);
        // Any previously selected note is unselected, so the newly added one becomes the only
        // selection; in a bulk load the last note added ends up selected.
        if (MemoboardManager.GetInstance().memoboardWindow.GetSelectedNoteControl() != null)
        {
            MemoboardManager.GetInstance().memoboardWindow.GetSelectedNoteControl().Unselect();
        }
        MemoboardManager.GetInstance().memoboardWindow.SelectNoteControl(noteControl);
        noteControl.IsLoading = false;
    }

    /// <summary>
    /// 重新绘制当前便签板的全部便签
    /// </summary>
    public static void RedrawAllNotes()
    {
        Guid memoboardId = MemoboardManager.GetInstance().memoboardWindow.GetCurrentMemoboard().ID;
        Canvas canvas = MemoboardManager.GetInstance().memoboardWindow.NoteCanvas;
        // Children are cleared before BeginInit, and notes are re-added from storage at their
        // stored positions, all editable.
        canvas.Children.Clear();
        canvas.BeginInit();
        NoteServer noteServer = new NoteServer();
        List<NoteModel> models = noteServer.GMemoboardModelNotes(memoboardId);
        foreach (NoteModel model in models)
        {
            AddNoteToCanvas(model, canvas, true);
        }
        canvas.EndInit();
    }

    public static void LoadBoardNotes(Guid id, bool clear)
    {
        Canvas canvas = MemoboardManager.GetInstance().memoboardWindow.NoteCanvas;
        if (clear)
        {
            canvas.Children.Clear();
        }
        NoteServer noteServer = new NoteServer();
        // Adds a single note by ID; with clear false it is appended to whatever the canvas already
        // shows.
        NoteModel model = noteServer.GetEntity(id);
        canvas.BeginInit();
        AddNoteToCanvas(model, canvas, true);
        canvas.EndInit();
    }

    /// <summary>
    /// 排序显示便签板上的便签
    /// </summary>
    public static void SortBoardNotes(SortType sortType)
    {
        Guid memoboardId = Guid.Empty;
        bool isEditable = false;
        // Only these four sort types load the current board; any other leaves memoboardId as
        // Guid.Empty. Notes are editable only when the current board is not a special memo.
        if (sortType == SortType.CreateTime || sortType == SortType.ModifyTime || sortType == SortType.Title || sortType == SortType.Color)
        {
            memoboardId = MemoboardManager.GetInstance().memoboardWindow.GetCurrentMemoboard().ID;
            if (!PicklistServer.IsSpecialMemoId(MemoboardManager.GetInstance().memoboardWindow.GetCurrentMemoboard().ID))
            {
                isEditable = true;
            }
        }
        Canvas canvas = MemoboardManager.GetInstance().memoboardWindow.NoteCanvas;
        canvas.Children.Clear();
        canvas.BeginInit();
        NoteServer noteServer = new NoteServer();
        List<NoteModel> models = noteServer.GMemoboardModelNotes(memoboardId, sortType);
        // ResetArrange must run before the loop so ArrangePosition lays the notes out from the
        // start in sorted order; the new positions replace those in the models, and this method
        // does not save them.
        MemoboardManager.GetInstance().memoboardWindow.ResetArrange();
        for (int i = 0; i < models.Count; i++)
        {
            NoteModel model = models[i];
            model.Position = MemoboardManager.GetInstance().memoboardWindow.ArrangePosition(model.Size);
            AddNoteToCanvas(model, canvas, isEditable);
        }
        canvas.EndInit();
    }

    public static void LoadSpecialMemoNotes(SpecialMemoType memoType)
    {
        // Special memo views are always read-only and are laid out fresh, the same way as sorted
        // views.
        bool isEditable = false;
        Canvas canvas = MemoboardManager.GetInstance().memoboardWindow.NoteCanvas;
        canvas.Children.Clear();
        canvas.BeginInit();
        NoteServer noteServer = new NoteServer();
        List<NoteModel> models = noteServer.GMemoboardModelNotes(memoType, true);
        MemoboardManager.GetInstance().memoboardWindow.ResetArrange();
        for (int i = 0; i < models.Count; i++)
        {
            NoteModel model = models[i];
            model.Position = MemoboardManager.GetInstance().memoboardWindow.ArrangePosition(model.Size);
            AddNoteToCanvas(model, canvas, isEditable);
        }
        canvas.EndInit();
    }

    /// <summary>
    /// 搜索便签
    /// </summary>
    public static void SearchNotes(bool flag, SearchType searchType, string keyword)
    {
        Canvas canvas = MemoboardManager.GetInstance().memoboardWindow.NoteCanvas;
        canvas.Children.Clear();
        canvas.BeginInit();
        NoteServer noteServer = new NoteServer();
        // Results are arranged in the order returned and added read-only; an empty result leaves
        // the canvas empty.
        List<NoteModel> models = noteServer.GMemoboardModelNotes(flag, searchType, keyword);
        MemoboardManager.GetInstance().memoboardWindow.ResetArrange();
        foreach (NoteModel model in models)
        {
            model.Position = MemoboardManager.GetInstance().memoboardWindow.ArrangePosition(model.Size);
            AddNoteToCanvas(model, canvas, false);
        }
        canvas.EndInit();
    }

    public static System.Windows.Media.Color PickRandomNoteColor()
    {
        Random random = new Random();
        // Next excludes its upper bound, so with the seven colours in noteColors the index runs
        // from 0 to 6.
        int index = random.Next(0, noteColors.Length);
        return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(noteColors[index]);
    }

    public static void RefreshNote(Guid id)
    {
        // Reloads only a note already open on the desktop; an ID with no open window does nothing.
        Note note = DesktopNotesManager.GetInstance().FindNote(id);
        if (note != null)
        {
            note.LoadModel(new NoteServer().GetEntity(id));
        }
    }

    public static void RefreshNoteView(Guid id)
    {
        // The same reload for a board control, looked up through the board manager.
        NoteControl noteControl = MemoboardManager.GetInstance().FindNote(id);
        if (noteControl != null)
        {
            noteControl.LoadModel(new NoteServer().GetEntity(id));
        }
    }
}
