/*
 * Edits the comma-separated tags of one note. The constructor localises its labels, then takes the
 * note from the Note window's SharedHolder slot, or else from the memoboard NoteControl's slot,
 * and shows that note's tags. Picking a known tag appends it to the text box. OK stores the text
 * both on the model and through NoteServer.
 */
using System.Windows;
using System.Windows.Controls;
using com.Drareno.Model;
using com.Drareno.SqliteServer;
using com.Drareno.Resource;

namespace com.Drareno.Notes
{
    /// <summary>
    /// 设置便签的标签（逗号分隔），可从已有的标签中选取
    /// </summary>
    public sealed partial class AssignTags : Window
    {
        private NoteModel note;

        /// <summary>
        /// 便签是打开本窗口的便签（Note 或便签板上的 NoteControl）
        /// </summary>
        public AssignTags()
        {
            InitializeComponent();
            this.FontFamily = libLan.Instance().FontFamily;
            this.Title = libLan.I18N("assignTags.Title");
            TagsLabel.Text = libLan.I18N(TagsLabel, "assignTags.", string.Empty);
            OkButton.Content = libLan.I18N(OkButton, "assignTags.", string.Empty);
            CancelButton.Content = libLan.I18N(CancelButton, "assignTags.", string.Empty);
            // One of the two slots must be set: with neither, note stays null and the Tag read
            // below throws a NullReferenceException.
            if (SharedHolder<Note>.Instance != null)
            {
                note = SharedHolder<Note>.Instance.NoteInfo;
            }
            else if (SharedHolder<NoteControl>.Instance != null)
            {
                note = SharedHolder<NoteControl>.Instance.NoteInfo;
            }
            TagsBox.Text = note.Tag.ToString();
            KnownTagsList.ItemsSource = TagServer.GTagModelList();
            TagsBox.Focus();
        }

        private void KnownTagsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (KnownTagsList.SelectedItem != null)
            {
                string tag = ((TagModel)KnownTagsList.SelectedItem).Tag;
                // Example: a blank box plus the tag work gives work, and home plus work gives
                // home,work. Nothing checks for duplicates, so picking home twice gives home,home.
                TagsBox.Text = string.IsNullOrEmpty(TagsBox.Text.Trim()) ? tag : TagsBox.Text + "," + tag;
                // Clearing the selection lets the same tag be picked again. The event this raises
                // is ignored by the null check above.
                KnownTagsList.SelectedItem = null;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The model is updated in memory, then in the database. The text is stored as typed,
            // without trimming, and setting DialogResult closes the dialog.
            note.Tag = new Tag(TagsBox.Text);
            new NoteServer().UpdateTags(TagsBox.Text, note.ID);
            DialogResult = true;
        }
    }
}
