/*
 * Request parameters for the V4 "last_calc" request with trade_class "intraday". Unlike the single
 * ext request, the constructor passes the fields through as given, without removing calc IDs or
 * separating extend fields.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Core;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime
{
    /// <summary>
    /// 协议：指定代码多实时扩展数据获取
    /// </summary>
    [Protocol("V4"), ProtocolJsonGMSReq("last_calc"), ProtocolAdditionAttirbute("trade_class", "intraday", "req")]
    internal class RealtimeExtMultiRequestParametersV4 : BaseRealtimeQuoteParametersV4
    { 
        public RealtimeExtMultiRequestParametersV4(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
        {
            Fields = fields;
            Securities = securities;
        }
    }
}
