/*
 * Request parameters for the V4 "last_snapshot" request with trade_class "post_market". The
 * constructor removes calc IDs through RealtimeParseHelper.FilterCalcIds, then drops order-book
 * fields from the sent list. NeedOrderBook is set when any were dropped. Unlike the intraday
 * variant, there is no extend-field step.
 */
using System.Linq;
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Core;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime
{
    /// <summary>
    /// 协议：指定代码扩展数据获取
    /// </summary>
    [Protocol("V4"), ProtocolJsonGMSReq("last_snapshot"), ProtocolAdditionAttirbute("trade_class", "post_market", "req")]
    internal class RealtimePostMarketRequestParametersV4 : BaseRealtimeQuoteParametersV4
    {

        [ProtocolNormalBoolV4("need_order_book", "req", false)]
        public bool NeedOrderBook { get; set; } = false;
 
        public RealtimePostMarketRequestParametersV4(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
        { 
            fields = RealtimeParseHelper.FilterCalcIds(fields);
             
            var others = fields.Where(field => !RealtimeParseHelper.OrderBookIds.Contains(field.FieldID)).ToList();
            
 
            // If the list after FilterCalcIds is empty, both counts are 0 and the flag stays
            // false.
            NeedOrderBook = fields.Count != others.Count;
            Fields = others;
            Securities = securities;
        }
    }
}
