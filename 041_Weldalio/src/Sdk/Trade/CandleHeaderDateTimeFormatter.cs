/*
 * Formats a candle header timestamp with the invariant culture, either as a date alone or as the
 * date followed by hours and minutes.
 */
using System;
using System.Globalization;

namespace Weldalio.Sdk.Trade
{
    internal static class CandleHeaderDateTimeFormatter
    {
        public static string Format(DateTime dateTime, bool includeIntradayTime)
        {
            return dateTime.ToString(includeIntradayTime ? "yyyyMMdd HH:mm" : "yyyyMMdd", CultureInfo.InvariantCulture);
        }
    }
}
