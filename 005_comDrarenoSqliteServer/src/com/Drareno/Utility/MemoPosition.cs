/*
 * Converts a memoboard's layout between three counters plus an optional Position and their
 * ';'-joined text. The string constructor and ToString read and write the same form: new
 * MemoPosition(2, 5, 1, new Position(10, 20)) prints "2;5;1;10,20", which parses back to the same
 * values.
 */
using System;
using System.Globalization;

namespace com.Drareno.Utility
{
    /// <summary>
    /// A memoboard's layout state, kept as the text "Noteline;Notecount;Memocount;X,Y". Empty
    /// text, or an empty last part, leaves Position null (nothing placed yet).
    /// </summary>
    public class MemoPosition
    {
        public int Noteline { get; set; }
        public int Notecount { get; set; }
        public int Memocount { get; set; }
        public Position Position { get; set; }

        public MemoPosition(int noteline, int notecount, int memocount, Position position)
        {
            Noteline = noteline;
            Notecount = notecount;
            Memocount = memocount;
            Position = position;
        }

        public MemoPosition(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                string[] parts = text.Split(';');
                // All four parts must be present; ToString always writes four, so its own output
                // parses, and a part that is not a number throws FormatException.
                Noteline = int.Parse(parts[0], CultureInfo.InvariantCulture);
                Notecount = int.Parse(parts[1], CultureInfo.InvariantCulture);
                Memocount = int.Parse(parts[2], CultureInfo.InvariantCulture);
                // A Position made from empty text prints as "", so it comes back here as null
                // rather than as NaN values.
                if (!string.IsNullOrEmpty(parts[3]))
                {
                    Position = new Position(parts[3]);
                }
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0};{1};{2};{3}", Noteline, Notecount, Memocount, Position == null ? string.Empty : Position.ToString());
        }
    }
}
