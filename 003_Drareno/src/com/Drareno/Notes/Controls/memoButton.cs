using System.Windows;
using System.Windows.Controls;

namespace com.Drareno.Notes.Controls
{
    /// <summary>
    /// A toolbar button of MainWin. It shows its Title; MainWin wires its mouse events.
    /// </summary>
    public class memoButton : Label
    {
        /// <summary>
        /// A painted background: MainWin is a transparent window, where unpainted parts take no
        /// clicks.
        /// </summary>
        public memoButton()
        {
            Background = SystemColors.ControlBrush;
            MinWidth = 24;
            MinHeight = 24;
        }

        public string Title
        {
            get { return Content as string; }
            set { Content = value; }
        }
    }
}
