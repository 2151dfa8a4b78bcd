using System.Windows;
using com.Drareno.Resource;

namespace com.Drareno.Notes.MemoMenu
{
    /// <summary>
    /// 便签板名称输入框（新建、重命名）
    /// </summary>
    public sealed partial class MemoboardName : Window
    {
        public MemoboardName(string caption)
        {
            InitializeComponent();
            FontFamily = libLan.Instance().FontFamily;
            Title = libLan.I18N("menu.MemoboardName");
            CaptionLabel.Text = libLan.I18N("menu.MemoboardName");
            OkButton.Content = libLan.I18N("menu.OK");
            CancelButton.Content = libLan.I18N("menu.Cancel");
            CaptionBox.Text = caption;
            CaptionBox.Focus();
        }

        public string Caption
        {
            get { return CaptionBox.Text; }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
