/*
 * Describes the JSON body of a V4 realtime request: the inherited api name plus a req object
 * listing codes grouped by market, the trade class, requested data fields, open type, whether an
 * order book is wanted, and the language.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Weldalio.Core;
using Weldalio.Core.Data;

namespace Weldalio.Gms.Protocol.Request;

public class MarketCodesNode
{
    [JsonPropertyName("market")]
    public string Market { get; set; }

    [JsonPropertyName("codes")]
    public List<string> Codes { get; set; }
}

public class RealtimeRqV4Node
{
    [JsonPropertyName("code_list")]
    public List<MarketCodesNode> CodeList { get; set; }

    [JsonPropertyName("trade_class")]
    public string TradeClass { get; set; }

    [JsonPropertyName("data_fields")]
    public List<string> DataFields { get; set; }

    [JsonPropertyName("open_type")]
    public string OpenType { get; set; }

    [JsonPropertyName("need_order_book")]
    public bool NeedOrderBook { get; set; }

    [JsonPropertyName("lang")]
    public string Language { get; set; }
}

public class RealtimeV4 : RequestV4Base
{
    [JsonPropertyName("req")]
    public RealtimeRqV4Node ReqParam { get; set; }
}
