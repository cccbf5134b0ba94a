using System;

namespace Weldalio.MarketData.Utils
{
    /// <summary>
    /// The time slice a quote request is cut at. 023's RealtimeQuoteV1Dispatcher sends it as the
    /// begin time of its V1 realtime request, which the request's statistic trace records as its
    /// send time.
    /// </summary>
    public static class TimeRangeSliceUtils
    {
        /// <summary>
        /// The moment the slice is taken: the local clock when read, as the V1 market request
        /// (DataCenterExtension.DataRequests's RequestMarketDataV1Async) takes for a request without a time.
        /// </summary>
        public static DateTime? SliceDateTime => DateTime.Now;
    }
}
