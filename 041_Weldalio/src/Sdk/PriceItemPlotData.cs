using System;

namespace Weldalio.Sdk
{
    /// <summary>
    /// One day's spot price of a commodity as the candle chart plots it beside the futures (CommodityDataManager's
    /// map by day, read by the chart's commodity handler and its tool tip).
    /// </summary>
    public class PriceItemPlotData
    {
        /// <summary>The trade day (the reply's tranDate).</summary>
        public DateTime TranDateTiime { get; set; }

        /// <summary>The spot price converted to the futures' unit; NaN when the reply had none.</summary>
        public double ConvertPrice { get; set; }
    }
}
