/*
 * Builds the pre-market multi_last_snapshot request: the constructor passes fields through
 * FilterCalcIds, then strips order book field IDs and sets NeedOrderBook instead.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Core;
using Weldalio.Serialization;
using Weldalio.Serialization.Base;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;

[Protocol("V4")]
[ProtocolJsonGMSReq("multi_last_snapshot")]
[ProtocolAdditionAttirbute("trade_class", "pre_market", "req")]
internal class RealtimePreMarketMultiCodesRequestParametersV4 : BaseRealtimeQuoteParametersV4
{
    [ProtocolNormalBoolV4("need_order_book", "req", false)]
    public bool NeedOrderBook { get; set; }

    public RealtimePreMarketMultiCodesRequestParametersV4(
        IReadOnlyCollection<Security> securities,
        IReadOnlyCollection<QuoteField> fields)
    {
        fields = RealtimeParseHelper.FilterCalcIds(fields);
        var fields_ = fields.Where(field => !RealtimeParseHelper.OrderBookIds.Contains(field.FieldID)).ToList();
        // True only when the filter removed something, e.g. five fields with two order book IDs
        // leave three in Fields and set it true.
        NeedOrderBook = fields.Count != fields_.Count;
        Fields = fields_;
        Securities = securities;
    }
}
