using System.Globalization;

namespace Product.B2B
{
    /// <summary>
    /// Numbers read from the order client's grid cells (the can-repeal grids' volumes and prices).
    /// </summary>
    public static class StringNumberExtensions
    {
        /// <summary>The number the text holds; text that does not parse, and null, give 0 (as double.TryParse leaves it).</summary>
        public static double TryParseAsDouble(this string value)
        {
            double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double result);
            return result;
        }
    }
}
