using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace com.Drareno.Notes.Controls
{
    /// <summary>
    /// One group of MainWin's board list: the parent record's link with its children's links
    /// below it. A link's Tag is its record's ID, and a click calls the record's handler.
    /// </summary>
    public class CascadingButton : StackPanel
    {
        public void SetParent(NoteRecord record)
        {
            Children.Insert(0, CreateLink(record, 0));
        }

        public void AddChild(NoteRecord record)
        {
            Children.Add(CreateLink(record, 12));
        }

        private static TextBlock CreateLink(NoteRecord record, double indent)
        {
            Hyperlink link = new Hyperlink(new Run(record.Title));
            link.Tag = record.GetId().ToString();
            if (record.GetGroup() != null)
            {
                link.Click += new RoutedEventHandler(record.GetGroup());
            }
            TextBlock text = new TextBlock(link);
            text.Margin = new Thickness(indent, 0, 0, 0);
            return text;
        }
    }
}
