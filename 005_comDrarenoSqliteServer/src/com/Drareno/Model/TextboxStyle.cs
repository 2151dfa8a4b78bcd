/*
 * Moves a WPF control's font settings in and out of one storable string: Update captures them from
 * a Control, ToString gives the string to save, and SetStyle applies a saved string to a Control.
 * Both sides use the same part order and the invariant culture, so the text reads back the same on
 * any locale.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace com.Drareno.Model
{
    /// <summary>
    /// A text box's font kept as the text "FontFamily|FontSize|FontWeight|FontStyle|Foreground";
    /// empty text means no style of its own.
    /// </summary>
    public class TextboxStyle
    {
        private string style;

        public TextboxStyle(string style)
        {
            this.style = style;
        }

        public override string ToString()
        {
            return style;
        }

        public void Update(Control box)
        {
            // A SolidColorBrush prints as "#AARRGGBB", and FontWeight and FontStyle print as names
            // such as "Bold" or "Italic"; these are forms the converters in SetStyle parse back.
            style = string.Join("|", box.FontFamily.Source, box.FontSize.ToString(CultureInfo.InvariantCulture),
                box.FontWeight.ToString(), box.FontStyle.ToString(), box.Foreground.ToString());
        }

        public void SetStyle(Control box)
        {
            if (string.IsNullOrEmpty(style))
            {
                return;
            }
            string[] parts = style.Split('|');
            box.FontFamily = new FontFamily(parts[0]);
            box.FontSize = double.Parse(parts[1], CultureInfo.InvariantCulture);
            box.FontWeight = (FontWeight)new FontWeightConverter().ConvertFromInvariantString(parts[2]);
            box.FontStyle = (FontStyle)new FontStyleConverter().ConvertFromInvariantString(parts[3]);
            box.Foreground = (Brush)new BrushConverter().ConvertFromInvariantString(parts[4]);
        }
    }
}
