using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace App.Parsing
{
    internal partial class CandleParserV2
    {
        /// <summary>
        /// The time a candle row stands for: its date_time, a Unix time stamp in seconds (as the
        /// trade times of the tick replies), in local time. A row without it throws.
        /// </summary>
        internal static DateTime ParseTime(ICandleQuoteParameters parameters, IDictionary<QuoteField, object> row) =>
            WeldalioHelper.UnixTimeStampToDateTime(row[QuoteFields.date_time].ValueAsInt32());
    }
}
