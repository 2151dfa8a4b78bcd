using System.Windows.Controls;

namespace com.Drareno.Notes.Controls
{
    /// <summary>
    /// A toolbar button of MainWin. It shows its Title; MainWin wires its mouse events.
    /// </summary>
    public class memoButton : Label
    {
        public string Title
        {
            get { return Content as string; }
            set { Content = value; }
        }
    }
}
