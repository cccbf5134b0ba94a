using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// One of today's orders of the trade client (下单), as the bid/ask boards, the rank queue, the chart's
    /// order lines and the cancel commands read it.
    /// </summary>
    public class XiaDanTradeData
    {
        public Security code;

        /// <summary>The order's id in the trade client's list.</summary>
        public string ID;

        /// <summary>The contract (order) number (合同编号).</summary>
        public string htbh;

        /// <summary>"B" for a buy, "S" for a sell (the rank queue compares it with its EntrustType).</summary>
        public string order_direct;

        /// <summary>1 reported, 2 partly filled; 3 and 4 (filled, cancelled) are no longer open (the order lines skip them).</summary>
        public int order_status;

        public double price;

        /// <summary>The ordered (委托) and the filled (成交) volumes.</summary>
        public double wtsl;

        public double cjsl;
    }

    /// <summary>The user's open orders at one price and side of a board (the sign beside the level, with its tip).</summary>
    public class TradeHandicapData
    {
        public string tooltip;

        /// <summary>The ordered volume of those orders together.</summary>
        public double wtsl;

        /// <summary>The orders themselves (a drag of the sign amends or cancels them).</summary>
        public List<XiaDanTradeData> TradeDatas;
    }
}
