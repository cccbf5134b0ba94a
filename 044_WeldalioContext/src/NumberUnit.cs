/*
 * Pairs a numeric scale factor, 1 by default, with a display name and a culture that starts null.
 */
namespace Weldalio.Context
{
    public class NumberUnit
    {
        public double Factor { get; set; } = 1.0;
        public string DisplayName { get; set; } = string.Empty;
        public System.Globalization.CultureInfo Culture { get; set; }
    }
}
