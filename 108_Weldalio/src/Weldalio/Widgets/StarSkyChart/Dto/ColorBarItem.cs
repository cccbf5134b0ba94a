/*
 * One legend band: a brush resource key and its upper bound.
 */
namespace Weldalio.Widgets.StarSkyChart.Dto
{
    public class ColorBarItem
    {
        public string ColorKey { get; set; }

        public double Max { get; set; }

        public string Units { get; set; }
    }
}
