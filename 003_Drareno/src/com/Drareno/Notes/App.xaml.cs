using System.Windows;

namespace com.Drareno.Notes
{
    /// <summary>
    /// Starts the program: MainWin, named by StartupUri, is the first window and so the MainWindow.
    /// StartupUri is relative to the project folder, not to this file's folder.
    /// </summary>
    public partial class App : Application
    {
    }
}
