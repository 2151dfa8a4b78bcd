using System;
using System.Globalization;

namespace com.Drareno.Utility
{
    /// <summary>
    /// A point or a size, kept as the text "X,Y". Empty text gives a Position whose ToString()
    /// is empty again (X and Y are NaN), meaning "not set".
    /// </summary>
    public class Position
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Position(double x, double y)
        {
            X = x;
            Y = y;
        }

        public Position(string text)
        {
            X = double.NaN;
            Y = double.NaN;
            if (!string.IsNullOrEmpty(text))
            {
                string[] parts = text.Split(',');
                X = double.Parse(parts[0], CultureInfo.InvariantCulture);
                Y = double.Parse(parts[1], CultureInfo.InvariantCulture);
            }
        }

        public override string ToString()
        {
            if (double.IsNaN(X) && double.IsNaN(Y))
            {
                return string.Empty;
            }
            return X.ToString(CultureInfo.InvariantCulture) + "," + Y.ToString(CultureInfo.InvariantCulture);
        }
    }
}
