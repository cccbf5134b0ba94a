using System;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    /// <summary>
    /// One buy/sell point of the user's trades that the trade client reports and the charts mark:
    /// its time, its fills as the chart's icon and tip read them, and the orders behind it.
    /// </summary>
    public class TradePoint
    {
        public DateTime time;

        /// <summary>The tip's heading.</summary>
        public string Title;

        /// <summary>1 for a buy, 2 for a sell (the trade client's operate code).</summary>
        public int m_lOperate;

        /// <summary>The filled amount (0 for an order that did not fill) and its price.</summary>
        public long m_lAmount;

        public double m_dPrice;

        /// <summary>The orders of this point, one row each in its tip.</summary>
        public List<TradePointDetail> details = new List<TradePointDetail>();

        /// <summary>The icon the intraday chart draws for this point.</summary>
        public TradePointDrawingInfo drawingInfo;

        /// <summary>
        /// The security (the trade client's parent market id and the code), the trade day (yyyyMMdd) and
        /// the account of the point, and its order and deal numbers, as the history replies and the
        /// account's BSData files carry them (the history repair keys its files and changes by them).
        /// </summary>
        public int m_market;

        public string m_cCode;

        public long m_lDate;

        public long m_lAccountID;

        public string m_contractNumber;

        public string m_dealNumber;

        /// <summary>The point's own id, the change key of a point without a deal number.</summary>
        public string ID;

        /// <summary>
        /// The account's name, what is left of the position after the trade and its cost price, and the chart period the
        /// point was reported for, as the trade client's replies carry them (063's BTSpoints copies them into the points
        /// it merges for display).
        /// </summary>
        public string m_cAccName;

        public long m_lSurplus;

        public double m_dbCostPrice;

        public string period;

        /// <summary>Whether <see cref="Title"/> is the heading of the trade's push (a merged display point keeps such a title first).</summary>
        public bool HasTradePushTitle;

        /// <summary>
        /// The icon the charts draw for this point: its own <see cref="drawingInfo"/>, else the icon of its own fills by
        /// the rule <see cref="TradePointManager.GetKLineDrawingInfo"/> gives every point (a display point merged from
        /// several has none of its own).
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public TradePointDrawingInfo TradeDrawingInfo => drawingInfo ?? TradePointManager.instance.GetKLineDrawingInfo(new List<TradePoint> { this }, m_dPrice);
    }
}
