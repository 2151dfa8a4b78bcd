/*
 * Fills this popup with one menu item per entry of sizes, and when an item is pressed writes its
 * size to the body box of the shared Preferences instance.
 */
using System.Windows.Input;
using com.Drareno.Notes.MenuBase;

namespace com.Drareno.Notes.PreferencesMenu
{
    /// <summary>
    /// 默认正文字号菜单
    /// </summary>
    public partial class FontMenu_FontSize : PopupEx
    {
        /// <summary>
        /// Values go unchanged into FontSize, and their order is the order of the menu.
        /// </summary>
        private static readonly double[] sizes = { 8, 9, 10, 11, 12, 14, 16, 18, 20, 24, 28, 36 };

        public FontMenu_FontSize()
        {
            this.InitializeComponent();
            this.InitContent();
        }

        private void InitContent()
        {
            foreach (double size in sizes)
            {
                ekMenuItem item = new ekMenuItem();
                item.Title = size.ToString();
                // The size is kept as a boxed double in Tag, so the handler casts it back instead
                // of parsing the Title text.
                item.Tag = size;
                item.MouseLeftButtonDown += new MouseButtonEventHandler(SizeItem_MouseLeftButtonDown);
                this.MenuPanel.Children.Add(item);
            }
        }

        private void SizeItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SharedHolder<Preferences>.Instance.BodyBox.FontSize = (double)((ekMenuItem)sender).Tag;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
