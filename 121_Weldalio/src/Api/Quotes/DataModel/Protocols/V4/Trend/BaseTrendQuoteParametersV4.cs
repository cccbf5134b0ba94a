/*
 * Holds the shared request parameters for V4 trend queries, with attributes tying each value to a
 * protocol key; begin time, end time and trade date are read from the assigned time range, not
 * stored.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend

{
    abstract class BaseTrendQuoteParametersV4 : ITrendQuotePamameters
    {
        [ProtocolCodeListV4Attribute("code_list")]
        public IReadOnlyCollection<Security> Securities { get; set; }

        public IReadOnlyCollection<QuoteField> Fields { get; set; }

        /// <summary>
        /// Reads 0 when TimeRange is null; EndTime and TradeDate below follow the same rule.
        /// </summary>
        [ProtocolNormalNumberV4Attribute("begin_time", "req")]
        public long BeginTime => TimeRange?.BeginTime ?? 0L;

        [ProtocolNormalNumberV4Attribute("end_time", "req")]
        public long EndTime => TimeRange?.EndTime ?? 0L;

        [ProtocolNormalNumberV4Attribute("trade_date", "req")]
        public int TradeDate => TimeRange?.TradeDate ?? 0;

        public IBaseTimeRange TimeRange { get; set; }

        /// <summary>
        /// Defaults to one-minute bars unless the caller sets another period.
        /// </summary>
        [ProtocolPeriodV4Attribute("time_period", "req")]
        public Period TimePeriod { get; set; } = Periods.one_min;
    }
}
