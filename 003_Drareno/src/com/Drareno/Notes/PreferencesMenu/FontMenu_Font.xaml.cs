/*
 * Popup listing every system font family as a FontFamilyPreview, sorted; choosing one sets the
 * font of the body box on the Preferences window held in SharedHolder at once, so the preview
 * shows it before OK.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using com.Drareno.Notes.MenuBase;

namespace com.Drareno.Notes.PreferencesMenu
{
    /// <summary>
    /// 默认正文字体菜单
    /// </summary>
    public partial class FontMenu_Font : PopupEx
    {
        public FontMenu_Font()
        {
            this.InitializeComponent();
            this.InitContent();
        }

        /// <summary>
        /// The system's font families, each shown in its own face, by name.
        /// </summary>
        private void InitContent()
        {
            List<FontFamilyPreview> fonts = new List<FontFamilyPreview>();
            foreach (FontFamily ff in Fonts.SystemFontFamilies)
            {
                fonts.Add(new FontFamilyPreview(ff));
            }
            // List.Sort uses the default comparer, i.e. FontFamilyPreview's own comparison.
            fonts.Sort();
            foreach (FontFamilyPreview font in fonts)
            {
                this.FontList.Items.Add(font);
            }
        }

        private void FontList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FontFamilyPreview font = this.FontList.SelectedItem as FontFamilyPreview;
            // A cleared selection gives null and changes nothing.
            if (font != null)
            {
                SharedHolder<Preferences>.Instance.BodyBox.FontFamily = font.FontFamily;
            }
        }

        /// <summary>
        /// Only passes disposal on to PopupEx.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
