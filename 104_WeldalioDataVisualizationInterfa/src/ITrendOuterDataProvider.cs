using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The intraday (trend) data of a chart group as chart functions read it: bar times and their
    /// screen positions, prices, the cached replies and the auction state.
    /// </summary>
    public interface ITrendOuterDataProvider : IBaseOuterDataProvider
    {
        double AuctionWidth { get; }

        TrendReplyData GetCachedTrendRepliedData();

        List<DateTime> GetAllTrendCacheData();

        Dictionary<DateTime, FloatWindowDataSet> GetFloatWindowDic();

        DateTimeDiscreteAxis GetXAxis();

        int GetXAxisCount();

        DateTime GetDatetimeByIndex(int index, bool containsAuctonTime = true);

        DateTime GetDatetimeByMouseX(double mouseX);

        int GetIndexByDatetime(DateTime dateTime, bool containsAuctonTime = true);

        double GetMouseXByDatetime(DateTime dateTime);

        double GetMouseXByIndex(int index, bool containsAuctonTime = true);

        bool GetMouseYbyYValue(double YValue, out double mouseY);

        double GetYValueByMouseY(double mouseY);

        double GetPriceByIndex(DateTime dateTime);

        double GetGridBaseLineValue();

        string GetDigit();

        bool IsMultiStatus();

        int GetGlobalMultipleTrendCount();

        bool GetAuctionState();

        bool IsInAuctionDuration(int startOffset = 3);
    }
}
