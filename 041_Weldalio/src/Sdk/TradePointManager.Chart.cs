using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The buy/sell points as the candle and intraday charts ask for them (CandlePack.Data, TrendAndMaPack.Replies,
    /// 063's BTSpoints): today's intraday points, one bar's history points and the icon a bar's points get.
    /// </summary>
    public partial class TradePointManager
    {
        /// <summary>
        /// The security's intraday points of its trade date (the market's, else today), each with the icon
        /// of its own fills.
        /// </summary>
        public List<TradePoint> GetTodayPoints(Security code)
        {
            string tradeDate = code == null ? null : time_zone_market_info_service.instance.GetTradeDate(code);
            string day = string.IsNullOrEmpty(tradeDate) ? DateTime.Today.ToString("yyyyMMdd") : tradeDate;
            var points = GetTrendPointsByCode(code).Where(p => p.time.ToString("yyyyMMdd") == day).ToList();
            foreach (var point in points.Where(p => p.drawingInfo == null))
            {
                point.drawingInfo = GetKLineDrawingInfo(new List<TradePoint> { point }, point.m_dPrice);
            }
            return points;
        }

        /// <summary>
        /// The security's history points on the day of a candle; null when it has none (the bar gets no icon).
        /// </summary>
        public List<TradePoint> GetHistoryPoints(Security code, DateTime candleTime)
        {
            var points = HistoryPointsOf(code).Where(p => p.time.Date == candleTime.Date).ToList();
            return points.Count > 0 ? points : null;
        }

        /// <summary>
        /// The icon of a bar's points: "DrawingGroup.B" when only buys filled, ".S" when only sells, ".T"
        /// when both; a buy's icon stands under the bar (isShowUp), a sell's over it, a mixed one under it.
        /// The bar's close and rise do not change it, and the icon keeps its
        /// drawing on hover.
        /// </summary>
        public TradePointDrawingInfo GetKLineDrawingInfo(List<TradePoint> points, double close, double up_rises = double.NaN)
        {
            var filled = (points ?? new List<TradePoint>()).Where(p => p != null && p.m_lAmount > 0).ToList();
            bool buys = filled.Any(p => p.m_lOperate == 1);
            bool sells = filled.Any(p => p.m_lOperate == 2);
            var type = buys && sells ? TradeOperateType.TOperate : sells ? TradeOperateType.SellOperate : TradeOperateType.BuyOperate;
            string key = type == TradeOperateType.TOperate ? "DrawingGroup.T" : type == TradeOperateType.SellOperate ? "DrawingGroup.S" : "DrawingGroup.B";
            return new TradePointDrawingInfo
            {
                Drawing_up = key,
                Drawing_down = key,
                isShowUp = type != TradeOperateType.SellOperate,
                tradeOperateType = type,
            };
        }
    }
}
