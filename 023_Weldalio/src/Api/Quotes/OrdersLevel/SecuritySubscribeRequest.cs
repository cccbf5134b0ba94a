/*
 * Serializable subscription to one security's quote data, with each property written as a named V4
 * field.
 */
using Weldalio.Core;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api;

namespace Api.Quotes.OrdersLevel
{
    [ProtocolJsonGMSSub]
    class SecuritySubscribeRequest : ISerializer
    {
        #region 行情API支持

        [ProtocolNormalV4("market")]
        public string Market { get; set; }

        [ProtocolNormalV4("code")]
        public string Code { get; set; }

        [ProtocolNormalV4("data_class")]
        public string DataClass { get; set; }

        [ProtocolNormalV4("trade_class")]
        public string TradeClass { get; set; }

        [ProtocolNormalV4("adjust_type")]
        public string AdjustType { get; set; }

        /// <summary>
        /// Unlike the string fields, this is a Period value, so it uses a period-specific attribute
        /// for its conversion.
        /// </summary>
        [ProtocolPeriodV4("time_period")]
        public Period TimePeriod { get; set; }

        /// <summary>
        /// Numeric field whose attribute gets 0 as a second argument; an unset PushLevel is also 0.
        /// </summary>
        [ProtocolNormalNumberV4("push_level", 0)]
        public int PushLevel { get; set; }
        #endregion
    }
}
