/*
 * Request parameters for the V4 "multi_last_snapshot" request with trade_class "post_market". The
 * constructor filters calc IDs and moves order-book fields out of the sent list, recording their
 * presence in NeedOrderBook. There is no extend-field list.
 */
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Core;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime
{
    /// <summary>
    /// 协议：指定代码扩展数据获取
    /// </summary>
    [Protocol("V4"), ProtocolJsonGMSReq("multi_last_snapshot"), ProtocolAdditionAttirbute("trade_class", "post_market", "req")]
    internal class RealtimePostMarketMultiCodesRequestParametersV4 : BaseRealtimeQuoteParametersV4 
    {
        /// <summary>
        /// Get-only, so only the constructor can set it. It is true when at least one order-book
        /// field was removed.
        /// </summary>
        [ProtocolNormalBoolV4("need_order_book", "req", false)]
        public bool NeedOrderBook { get; }
        
        public RealtimePostMarketMultiCodesRequestParametersV4(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
        { 
            fields = RealtimeParseHelper.FilterCalcIds(fields);
             
            var others = fields.Where(field => !RealtimeParseHelper.OrderBookIds.Contains(field.FieldID)).ToList();
             
            NeedOrderBook = fields.Count != others.Count;
            Fields = others;
            Securities = securities;
        }
    }
}
