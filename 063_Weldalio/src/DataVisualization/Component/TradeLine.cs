/*
 * Plain property holders: EndalriVo pairs mouse-hover flags with an order or condition-order
 * record, and TradeLine describes one chart price line.
 */
using System;

namespace Weldalio.DataVisualization.Component
{
    public class EndalriVo
    {
        public bool isMouseEnterLock { get; set; }

        public bool isMouseEnterMessage { get; set; }

        public bool isMouseEnter { get; set; }

        public Weldalio.Sdk.XiaDanTradeData xiaDanTradeData { get; set; }

        public Weldalio.Sdk.TradeData.ConditionOrderData ConditionOrderData { get; set; }
    }

    public class TradeLine
    {
        public LineType Type { get; set; }
        public double price { get; set; }

        /// <summary>
        /// Untyped payload, so readers must cast it to whatever type was stored.
        /// </summary>
        public object Data { get; set; }

        public bool isFullLine { get; set; }

        /// <summary>
        /// New lines draw by default unless this is cleared.
        /// </summary>
        public bool isDrawingLine { get; set; } = true;

        public bool IsDraged { get; set; }
    }

}
