/*
 * Single shared manager for the memo board window and the note controls placed on it. It tracks
 * the list of note controls, reopens or focuses the board, and shakes one note briefly using a 10
 * ms DispatcherTimer. ComputeNextPosition lays notes out left to right in lines on a 1024 by 768
 * canvas, starting a new line or an offset bank when space runs out. Its layout state is loaded
 * from a MemoPosition argument and read back through CreateMemoPosition.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using com.Drareno.Notes;
using com.Drareno.SqliteServer;
using com.Drareno.Utility;

/// <summary>
/// 记事本
/// </summary>
public sealed class MemoboardManager : IDisposable
{
    private static MemoboardManager _me = null;
    public Memoboards memoboardWindow = null;
    private List<NoteControl> noteControls = null;
    private DispatcherTimer dispatcherTimer = null;

    /// <summary>
    /// These fields hold the state of the one shake in progress; calling StartShake again switches
    /// them to the new note.
    /// </summary>
    private NoteControl noteControl = null; //current note control
    private double noteControlTop;          //current top position
    private double noteControlLeft;         //current left position
    private int shakeOrientation;           //current shake orientation
    private double shakeDistance;           //current shake distance
    private int loop;                       //current shake count
    private Position currentPosition;       //current note position
    private double line_high;               //highest note of the current line

    #region global information
    private int lineMaxNote = 1;
    private int lineMaxCount = -1;          //max number of note line
    private int canvasMaxMemo = 1;
    private double location_y_line_size = 15;
    private double location_x = 25;
    private double note_width = 195;         //Define note width
    private double note_height = 185;        //Define note height
    private double location_delta = 35;      //canvas delta size
    private double canvas_height = 768;      //default canvas height
    private double canvas_width = 1024;      //default canvas width
    #endregion

    //Constructor
    private MemoboardManager()
    {
        noteControls = new List<NoteControl>();
        dispatcherTimer = new DispatcherTimer();
        dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
        dispatcherTimer.Tick += new EventHandler(Shake);
        // The timer is created stopped; StartShake starts it and Shake stops it after the last
        // step.
        dispatcherTimer.IsEnabled = false;
        //导入、导出在记事本打开前也要用到它
        memoboardWindow = new Memoboards(PicklistServer.GetSpecialMemoID(com.Drareno.Model.SpecialMemoType.New));
    }

    /// <summary>
    /// 获取或创建实例对象。
    /// </summary>
    /// <returns></returns>
    public static MemoboardManager GetInstance()
    {
        // Created on the first request and reused by every later call.
        if (_me == null)
        {
            _me = new MemoboardManager();
        }
        return _me;
    }

    /// <summary>
    /// 获得所有记事数据(数值)。
    /// </summary>
    /// <returns></returns>
    public DataTable LoadAllData()
    {
        MemoboardServer serverData = new MemoboardServer();
        DataTable table = serverData.GetAllData();
        return table;
    }

    public void AddNote(NoteControl noteControl) { this.noteControls.Add(noteControl); }
    public void ClearNotes() { this.noteControls.Clear(); }
    public void ShowMemoboard(Guid ID)
    {
        //防止记事本打开多次
        if (memoboardWindow != null)
        {
            // The window is already built in the constructor, so this branch is the usual path. A
            // window that is no longer loaded, such as one already closed, is replaced by a new
            // one for the given note before that note is focused.
            if (memoboardWindow.IsLoaded == false)
            {
                memoboardWindow = new Memoboards(ID);
                memoboardWindow.Show();
            }

            memoboardWindow.ShowActivated = true;
            memoboardWindow.setFocusNote(ID);
            return;
        }
        memoboardWindow = new Memoboards(ID);
        memoboardWindow.Show();
        memoboardWindow.ShowActivated = true;
    }

    //get origin notecontrol
    public NoteControl FindNote(Guid noteID)
    {
        if(noteControls.Count > 0)
        {
            for (int i = 0; i < noteControls.Count; i ++)
            {
                // Controls that are not loaded are skipped; null means no loaded control holds a
                // note with that ID.
                if (noteControls[i].IsLoaded )
                {
                    if (noteControls[i].getNote().ID == noteID)
                    {
                        return noteControls[i];
                    }
                }
            }
        }
        return null;
    }
    public void StartShake(NoteControl nc)
    {
        noteControl = nc;
        noteControl.UserControl_MouseDown(noteControl, null);
        // The starting position is saved so the animation can put the note back exactly where it
        // was.
        noteControlTop = Canvas.GetTop(noteControl);
        noteControlLeft = Canvas.GetLeft(noteControl);
        shakeDistance = 2;
        dispatcherTimer.Start();
    }

    //shake animation
    void Shake(object sender, EventArgs e)
    {
        // Each tick moves the note 2 px down-right or up-left of its saved position, alternating.
        // When the count reaches 20, the note returns to its saved place and the timer stops.
        if (loop < 20)
        {
            switch (shakeOrientation)
            {
                case 0: Canvas.SetTop(noteControl, noteControlTop + shakeDistance); Canvas.SetLeft(noteControl, noteControlLeft + shakeDistance); shakeOrientation = 1; break;
                case 1: Canvas.SetTop(noteControl, noteControlTop - shakeDistance); Canvas.SetLeft(noteControl, noteControlLeft - shakeDistance); shakeOrientation = 0; break;
            }
        }
        else
        {
            Canvas.SetTop(noteControl, noteControlTop);
            Canvas.SetLeft(noteControl, noteControlLeft);
            loop = 0;
            dispatcherTimer.Stop();
        }
        loop ++;
    }

    //get all global information
    private void setMemoPosition(MemoPosition memoPosition)
    {
        lineMaxNote = memoPosition.Noteline;
        lineMaxCount = memoPosition.Notecount;
        canvasMaxMemo = memoPosition.Memocount;
        currentPosition = memoPosition.Position;
    }

    //set memo attributes position
    public MemoPosition CreateMemoPosition()
    {
        MemoPosition memoPosition = new MemoPosition(lineMaxNote, lineMaxCount, canvasMaxMemo, currentPosition);
        return memoPosition;
    }

    /// <summary>
    /// Trace with the default sizes. The first call fits because 195 + 15 + 185 = 395 &lt; 1024, so
    /// it returns (200, 15) and leaves X at 395. The next calls return (410, 15), then (620, 15).
    /// Then 815 + 195 + 15 = 1025 no longer fits, so with canvasMaxMemo at 1 the note goes to a new
    /// line at (200, 215).
    /// </summary>
    public Position ComputeNextPosition(MemoPosition oldPosition)
    {
        // The Position inside the argument becomes currentPosition, so the coordinate updates
        // below change that object as well; line_high is kept only in this instance.
        setMemoPosition(oldPosition);
        Position noteSize = new Position(note_width, note_height);
        //for the first time
        if (currentPosition == null)
        {
            currentPosition = new Position(0, 0);
            if ((noteSize.X + location_y_line_size + note_height) < canvas_width)
            {
                currentPosition.X = location_y_line_size + note_height;
                currentPosition.Y = location_y_line_size;
            }
            else { currentPosition.X = canvas_width - noteSize.X; currentPosition.Y = location_y_line_size; }
            //Ready for another line
            line_high = line_high > noteSize.Y ? line_high : noteSize.Y;//According max high note
        }
        else//line capacity to deside change line or not
        {
            // Same line: the note is placed one 15 px gap to the right of where the previous note
            // ended.
            if ((currentPosition.X + noteSize.X + location_y_line_size) < canvas_width)//same line
            {
                currentPosition.X = currentPosition.X + location_y_line_size;
                //Ready for another line
                line_high = line_high > noteSize.Y ? line_high : noteSize.Y;
            }
            else if ((currentPosition.Y + line_high + noteSize.Y + location_y_line_size) < canvas_height) //change line
            {
                // New line: X restarts at the first column, shifted 35 px for each extra bank, and
                // Y moves down by the line's tallest note plus a gap.
                currentPosition.X = location_y_line_size + note_height + (canvasMaxMemo - 1) * location_delta;
                currentPosition.Y += line_high + location_y_line_size; 	//Next line height
                line_high = 0;
            }
            else
            {
                // Canvas full: a new bank starts, offset 35 px right and down for each bank
                // already opened.
                currentPosition.X = location_y_line_size + note_height + canvasMaxMemo * location_delta;
                currentPosition.Y = location_y_line_size + canvasMaxMemo * location_delta;
                canvasMaxMemo ++; 					//open new memo note bank
            }
        }
        //now(final) bank size
        Position memoXY = new Position(currentPosition.X, currentPosition.Y);
        // X is advanced past this note so the next call measures from its right edge.
        currentPosition.X += noteSize.X;
        //new memo is base on left top(0,0)
        return memoXY;
    }

    //***************** System Resource Control *****************
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        // The timer is only stopped and unhooked when called through Dispose, not from the
        // finalizer.
        if (disposing)
        {
            dispatcherTimer.Stop();
            dispatcherTimer.Tick -= new EventHandler(Shake);
            dispatcherTimer = null;
        }
        noteControls.Clear();
        noteControls = null;
        if (noteControl != null)
            noteControl.Dispose();
    }

    ~MemoboardManager()
    {
        Dispose(false);
    }
}
