/*
 * The contract through which components read a candle chart's data and geometry. It converts
 * between mouse x, candle index and time, and between mouse y and price. It reads the candle cache
 * whole or in part and reports stick spacing and width. CacheCandleData writes a reply's rows into
 * a given sorted cache, and isDataToLeftEnd tells whether older candles are still left to load.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;

namespace Weldalio.DataVisualization.Interface
{
    public interface ICandleOuterDataProvider : IBaseOuterDataProvider
    {
        CandleLineDataSet GetCandleSeriesData();
        /// <summary>
        /// This read is asynchronous, unlike the other cache reads, so callers must await its
        /// result.
        /// </summary>
        Task<Dictionary<DateTime, Dictionary<Field, FieldValue>>> GetCandleAmountData(int count);
        DateTime GetDatetimeByMouseX(double mouseX);

        double GetMouseXByDatetime(DateTime dateTime, bool drawUnvisble=false);

        DateTime GetDatetimeByIndex(int index);

        int GetIndexByDatetime(DateTime dateTime);

        double GetMouseXByIndex(int index);

        int GetIndexByMouseX(double mouseX);

        DateTime GetDatetimeByMouseRenteTiaMutilPeriod(double mouseX);

        bool GetMouseYbyYValue(double YValue, out double mouseY);

        double GetYValueByMouseY(double MouseY);

        int GetXAxisCount();

        DateTimeDiscreteAxis GetXAxis();

        /// <summary>
        /// Both price bounds are settable, so a component can change the range that the provider
        /// reports.
        /// </summary>
        double minPrice{get;set;}

        double maxPrice { get; set; }

        Period KlinePeriod { get;set; }

        RightArgs GetRightArgs();

        string GetDigit();


        double FixPointToKLineCenter(double mouseX);

        /// <param name="MoreCount">向主轴数据头部多取更多的数据</param>
        Dictionary<DateTime, Dictionary<Field, FieldValue>> GetPartialCacheData(int MoreCount = 0);

        SortedDictionary<DateTime, Dictionary<Field, FieldValue>> GetAllCandleCacheData();

        /// <summary>
        /// Same full cache as the overload above, but it also reports a begin and an end index.
        /// </summary>
        SortedDictionary<DateTime, Dictionary<Field, FieldValue>> GetAllCandleCacheData(out int beginIndex,out int endIndex);

        Dictionary<Security, Dictionary<Field, FieldValue>> GetRealtimeCacheData();

        double GetIssuePrice();

        double stickInterval { get; }

        double stickWidth { get; }

        double LeftDefaultMargin { get; set; }

        double GetOpenPriceByDateTime(DateTime date);

        int GetIndexByDatetimeInCache(DateTime dateTime);

        /// <summary>
        /// True once the cache holds the oldest candle there is.
        /// </summary>
        bool isDataToLeftEnd { get; }

        /// <summary>
        /// Stores a candle reply's rows in cache under their times.
        /// </summary>
        void CacheCandleData(CandleReplyDataV2 reply, Security security, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> cache,
            bool isClear, bool isFront, bool toHandlerCache, bool isNotify, int requestCount);
    }
}
