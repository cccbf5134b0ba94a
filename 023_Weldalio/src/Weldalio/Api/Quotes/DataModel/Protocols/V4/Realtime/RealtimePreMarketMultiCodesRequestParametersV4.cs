/*
 * Builds the V4 pre-market multi-code snapshot request from a set of securities and quote fields.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using Weldalio.Api.Quotes.Protocols.Api.Helper;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;

[Protocol("V4")]
[ProtocolJsonGMSReq("multi_last_snapshot")]
[ProtocolAdditionAttirbute("trade_class", "pre_market", "req")]
internal class RealtimePreMarketMultiCodesRequestParametersV4 : BaseRealtimeQuoteParametersV4
{
    [ProtocolNormalBoolV4("need_order_book", "req", false)]
    public bool NeedOrderBook { get; set; }

    public RealtimePreMarketMultiCodesRequestParametersV4(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
    {
        fields = RealtimeParseHelper.FilterCalcIds(fields);
        var newFields = fields.Where(field => !RealtimeParseHelper.OrderBookIds.Contains(field.FieldID)).ToList();
        // The counts are compared after calc IDs are filtered, so removing a calc ID never sets
        // the flag. Only dropped order book IDs make NeedOrderBook true.
        NeedOrderBook = fields.Count != newFields.Count;
        Fields = newFields;
        Securities = securities;
    }
}
