/*
 * A font-list item: a TextBlock that shows a font family's localized name, drawn in that same
 * font. Symbol fonts are drawn in the system message font instead, so their names stay readable.
 * Items compare by that name, case-insensitively under the current culture, so a list of them can
 * be sorted.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

/// <summary>
/// 字体列表的元素。
/// </summary>
public sealed class FontFamilyPreview : TextBlock, IComparable
{
    private string _name;

    public FontFamilyPreview(FontFamily ff)
    {
        _name = GetDisplayName(ff);
        this.FontFamily = ff;
        this.Text = _name;
        this.ToolTip = _name;
        if (IsSymbolFont(ff))
        {
            // 符号类的字体太多了，整这冗长的列表很不负责任，所以转用DefaultFont表示。
            var allText = new TextRange(this.ContentStart, this.ContentEnd);
            var defaultFont = SystemFonts.MessageFontFamily;
            allText.ApplyPropertyValue(TextBlock.FontFamilyProperty, defaultFont);
        }
    }

    public override string ToString()
    {
        return _name;
    }

    int IComparable.CompareTo(Object obj)
    {
        return String.Compare(_name, obj.ToString(), true, CultureInfo.CurrentCulture);
    }

    internal static bool IsSymbolFont(FontFamily fontFamily)
    {
        // Only the first typeface that yields a glyph typeface decides the result; a family where
        // none does counts as not a symbol font.
        foreach (Typeface tf in fontFamily.GetTypefaces())
        {
            GlyphTypeface glyph;
            if (tf.TryGetGlyphTypeface(out glyph))
            {
                return glyph.Symbol;
            }
        }
        return false;
    }

    internal static string GetDisplayName(FontFamily fontFamily)
    {
        return LocalizedText.SelectLocalizedString(fontFamily.FamilyNames);
    }
}
