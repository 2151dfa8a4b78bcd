/*
 * A window whose font family and title come from libLan's current language, set right after its
 * XAML content is built.
 */
using System.Windows;
using com.Drareno.Resource;

namespace com.Drareno.Notes
{
    /// <summary>
    /// 打印预览：PrintNoteList 把 DocumentPrinter.CreateXpsSource 的结果交给 PrintTarget。
    /// </summary>
    public partial class PrintPreview : Window
    {
        public PrintPreview()
        {
            InitializeComponent();
            this.FontFamily = libLan.Instance().FontFamily;
            this.Title = libLan.I18N("_PrintView_ToolTip");
        }
    }
}
