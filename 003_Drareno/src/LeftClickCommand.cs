using System;
using System.Windows.Input;

/// <summary>
/// The tray icon's left-click command: Execute calls the LeftClick delegate it was made with.
/// </summary>
public sealed class LeftClickCommand : ICommand
{
    public delegate void LeftClick(object sender, EventArgs e);

    private readonly LeftClick leftClick;

    public LeftClickCommand(LeftClick leftClick)
    {
        this.leftClick = leftClick;
    }

    public event EventHandler CanExecuteChanged
    {
        add { }
        remove { }
    }

    public bool CanExecute(object parameter)
    {
        return true;
    }

    public void Execute(object parameter)
    {
        leftClick(parameter, EventArgs.Empty);
    }
}
