/*
 * Wraps a colour string, parsing it with ColorConverter whenever a Color is needed and deriving
 * lighter and darker shades from it.
 */
using System.Windows.Media;

namespace com.Drareno.Model
{
    /// <summary>
    /// A colour kept as its text "#AARRGGBB"; only the methods that take or return a Color use WPF.
    /// </summary>
    public class NoteColor
    {
        private readonly string color;

        public NoteColor(string color)
        {
            this.color = color;
        }

        public NoteColor(Color color)
        {
            this.color = color.ToString();
        }

        public string GetColor()
        {
            return color;
        }

        public override string ToString()
        {
            return color;
        }

        public Color ToColor()
        {
            // Parses on every call, so a string ColorConverter cannot read throws here, not in the
            // constructor.
            return (Color)ColorConverter.ConvertFromString(color);
        }

        public Color GetLightColor()
        {
            Color c = ToColor();
            // Moves each channel halfway toward 255 and keeps alpha; for example, R 100 gives (100
            // + 255) / 2 = 177.
            return Color.FromArgb(c.A, (byte)((c.R + 255) / 2), (byte)((c.G + 255) / 2), (byte)((c.B + 255) / 2));
        }

        public Color GetDarkColor()
        {
            Color c = ToColor();
            // Scales each channel to four fifths, truncating; for example, R 100 gives 80 and 255
            // gives 204.
            return Color.FromArgb(c.A, (byte)(c.R * 4 / 5), (byte)(c.G * 4 / 5), (byte)(c.B * 4 / 5));
        }
    }
}
