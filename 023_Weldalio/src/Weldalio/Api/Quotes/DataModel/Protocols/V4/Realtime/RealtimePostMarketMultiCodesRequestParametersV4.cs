/*
 * Builds the V4 post-market multi-code snapshot request from a set of securities and quote fields.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using Weldalio.Api.Quotes.Protocols.Api.Helper;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;

[Protocol("V4")]
[ProtocolJsonGMSReq("multi_last_snapshot")]
[ProtocolAdditionAttirbute("trade_class", "post_market", "req")]
internal class RealtimePostMarketMultiCodesRequestParametersV4 : BaseRealtimeQuoteParametersV4
{
    [ProtocolNormalBoolV4("need_order_book", "req", false)]
    public bool NeedOrderBook { get; }

    public RealtimePostMarketMultiCodesRequestParametersV4(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
    {
        // Calc IDs are filtered first, then order book field IDs are removed. NeedOrderBook is
        // true only when that second step dropped a field. For example, three fields with one
        // order book ID send two fields and set the flag.
        fields = RealtimeParseHelper.FilterCalcIds(fields);
        var newFields = fields.Where(field => !RealtimeParseHelper.OrderBookIds.Contains(field.FieldID)).ToList();
        NeedOrderBook = fields.Count != newFields.Count;
        Fields = newFields;
        Securities = securities;
    }
}
