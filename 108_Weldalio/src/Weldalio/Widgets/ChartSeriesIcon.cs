using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    /// <summary>
    /// A buy/sell point's icon on a chart series: 014's ChartCandleSeriesIcon (the normal and hover
    /// drawings by key, the tip opened on hover) under the name the candle and trend packs use, with the
    /// side it stands on: IsUp puts it under the bar's low, otherwise above its high (candle_series
    /// places it so).
    /// </summary>
    public class ChartSeriesIcon : ChartCandleSeriesIcon
    {
        public bool IsUp { get; set; }

        public ChartSeriesIcon(string drawing_up, string drawing_down) : base(drawing_up, drawing_down)
        {
        }
    }
}
