using System;
using System.Globalization;

namespace Weldalio.LayoutManager.Layout
{
    /// <summary>
    /// The share of a panel that a layout element takes: a value and GridUnitType's unit number
    /// (0 auto, 1 pixels, 2 star). The model keeps its sizes in this form, and writes them as
    /// GridLength writes them ("Auto", "245", "100*").
    /// </summary>
    internal struct DockLength
    {
        public const int Auto = 0;
        public const int Pixel = 1;
        public const int Star = 2;

        public static readonly DockLength OneStar = new DockLength(1, Star);

        public DockLength(double value, int unit)
        {
            Value = unit == Auto ? 1 : value;
            Unit = unit;
        }

        public double Value { get; }

        public int Unit { get; }

        public bool IsStar => Unit == Star;

        public override string ToString()
        {
            switch (Unit)
            {
                case Auto:
                    return "Auto";
                case Star:
                    return Value.ToString("R", CultureInfo.InvariantCulture) + "*";
                default:
                    return Value.ToString("R", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Reads the written form; "*" alone is one star. Anything else throws FormatException.
        /// </summary>
        public static DockLength Parse(string text)
        {
            text = (text ?? throw new FormatException("A dock length is missing.")).Trim();
            if (string.Equals(text, "Auto", StringComparison.OrdinalIgnoreCase))
                return new DockLength(1, Auto);
            var star = text.EndsWith("*");
            var number = star ? text.Substring(0, text.Length - 1) : text;
            if (star && number.Length == 0)
                return OneStar;
            if (!double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) || value < 0 || double.IsInfinity(value))
                throw new FormatException("Not a dock length: " + text);
            return new DockLength(value, star ? Star : Pixel);
        }
    }
}
