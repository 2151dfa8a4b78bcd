using System.Windows;

/// <summary>
/// The click handler a NoteRecord carries (MainWin.NavigateToMemo).
/// </summary>
public delegate void CommandHandler(object sender, RoutedEventArgs e);
