using System;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Reponse;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The intraday (trend) data handler as the trend indicators read it: the cached replies, the
    /// price range, the axes and the auction data.
    /// </summary>
    public interface ITrendInnerDataProvider
    {
        Security security { get; set; }

        double _trendMinValue { get; set; }

        double _trendMaxValue { get; set; }

        TrendReplyData GetFilterTrendCacheDic(bool GetMultipleData = true);

        TrendReplyData GetTrendDataCacheDic();

        TradeHistoryReplyData GetAfterTradingCache();

        ICallAuctionReplyData GetAuctionCacheData();

        ICallAuctionReplyData GetCloseAuctionCacheData();

        bool GetAuctionState();

        DateTimeDiscreteAxis GetXAxis();

        NumericAxis GetYAxis();

        double GetMouseXByDatetime(DateTime dateTime);

        bool GetMouseYbyYValue(double YValue, out double mouseY);

        double GetGridBaseLineValue();
    }
}
