using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace App.Parsing
{
    internal partial class CandleParserV1
    {
        /// <summary>
        /// The time a V1 candle row stands for: its date_time in the form PeriodV1 sends it for the
        /// period (a Unix time stamp for ticks, a packed minute for minute lines, yyyyMMdd from days
        /// up), read back by GarvitiaMinuteTime, in local time. A row without it throws.
        /// </summary>
        internal static DateTime ParseTime(ICandleQuoteParameters parameters, IDictionary<QuoteField, object> row) =>
            TimeOf(row[QuoteFields.date_time]);

        internal static DateTime ParseTime(ICandleQuoteParameters parameters, IDictionary<Weldalio.Core.Field, object> row) =>
            TimeOf(row[QuoteFields.date_time]);

        private static DateTime TimeOf(object value) =>
            WeldalioHelper.UnixTimeStampToDateTime(GarvitiaMinuteTime.GarvitiaToUnixTimestamp(value.ValueAsInt32()));
    }
}
