/*
 * Holds tick request parameters and exposes the time range's begin, end and trade date as flat
 * properties. The getters read through TimeRange and report defaults while it is null. The setters
 * create a BaseTimeRange on first use, so after any one of them is set, all three read from that
 * same object.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Tick
{
    class TickQuoteParameter : ITickQuoteParameter
    {
        public TickQuoteParameter(Security security, IReadOnlyCollection<QuoteField> fields)
        {
            Security = security;
            Fields = fields;
        }

        /// <summary>
        /// Assigning a security replaces Securities with a one-element list. The constructor relies
        /// on this.
        /// </summary>
        public Security Security { set => Securities = new List<Security> { value }; }

        public IReadOnlyCollection<Security> Securities { get; set; }

        public IReadOnlyCollection<QuoteField> Fields { get; set; }

        /// <summary>
        /// Example: on a fresh parameter BeginTime reads 0. Setting EndTime first creates the
        /// range, after which BeginTime reads that range's value instead.
        /// </summary>
        public long BeginTime { get
                => TimeRange == null ? 0 : TimeRange.BeginTime;
            set
            {
                if (TimeRange == null)
                {
                    TimeRange = new BaseTimeRange();
                }
                TimeRange.BeginTime = value;
            } }

        public long EndTime { get
                => TimeRange == null ? 0 : TimeRange.EndTime;
            set
            {
                if (TimeRange == null)
                {
                    TimeRange = new BaseTimeRange();
                }
                TimeRange.EndTime = value;
            } }

        /// <summary>
        /// Unlike BeginTime and EndTime, the default while no range exists is -1, not 0.
        /// </summary>
        public int TradeDate { get
                => TimeRange == null ? -1 :TimeRange.TradeDate;
            set
            {
                if (TimeRange == null)
                {
                    TimeRange = new BaseTimeRange();
                }
                TimeRange.TradeDate = value;
            } }

        public IBaseTimeRange TimeRange { get; set; }
    }
}
