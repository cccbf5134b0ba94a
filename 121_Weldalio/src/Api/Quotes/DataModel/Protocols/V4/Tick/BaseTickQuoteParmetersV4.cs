/*
 * Abstract base for V4 tick requests. begin_time, end_time and trade_date are read from TimeRange
 * when serialized, so callers set TimeRange rather than the three values.
 */
using System.Collections.Generic;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Tick
{
    internal abstract class BaseTickQuoteParmetersV4 : ITickQuoteParameter
    {

        [ProtocolCodeListV4("code_list")]
        public IReadOnlyCollection<Core.Security> Securities { get; set; }

        /// <summary>
        /// With TimeRange null, this and the two values below serialize as 0.
        /// </summary>
        [ProtocolNormalNumberV4("begin_time", "req")]
        public long BeginTime => TimeRange?.BeginTime ?? 0;


        [ProtocolNormalNumberV4("end_time", "req")]
        public long EndTime => TimeRange?.EndTime ?? 0;

        [ProtocolNormalNumberV4("trade_date", "req")]
        public int TradeDate => TimeRange?.TradeDate ?? 0;
        public IBaseTimeRange TimeRange { get; set; }

        /// <summary>
        /// Carries no protocol attribute, unlike the members above.
        /// </summary>
        public IReadOnlyCollection<Core.QuoteField> Fields { get; set; }
    }
}
