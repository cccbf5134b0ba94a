/*
 * Builds the V4 pre-market single snapshot request from a set of securities and quote fields.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using Weldalio.Api.Quotes.Protocols.Api.Helper;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;

[Protocol("V4")]
[ProtocolJsonGMSReq("last_snapshot")]
[ProtocolAdditionAttirbute("trade_class", "pre_market", "req")]
internal class RealtimePreMarketRequestParametersV4 : BaseRealtimeQuoteParametersV4
{
    [ProtocolNormalBoolV4("need_order_book", "req", false)]
    public bool NeedOrderBook { get; set; }

    public RealtimePreMarketRequestParametersV4(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
    {
        // Order book field IDs are stripped from the calc-filtered fields. NeedOrderBook records
        // whether any were stripped. For example, two fields with no order book ID are both sent
        // and the flag stays false.
        fields = RealtimeParseHelper.FilterCalcIds(fields);
        var newFields = fields.Where(field => !RealtimeParseHelper.OrderBookIds.Contains(field.FieldID)).ToList();
        NeedOrderBook = fields.Count != newFields.Count;
        Fields = newFields;
        Securities = securities;
    }
}
