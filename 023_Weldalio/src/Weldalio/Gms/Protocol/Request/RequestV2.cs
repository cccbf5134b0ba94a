/*
 * Defines the JSON shape of a V4 realtime request. The base class supplies the api name. The req
 * object carries the market code groups, trade class, requested data fields, open type, an
 * order-book flag and a language, with every JSON key name fixed by JsonPropertyName.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Gms.Protocol.Request
{
    public class RequestV4Base
    {
        [JsonPropertyName("api")]
        public string API { get; set; }
    }

    public class RealtimeV4 : RequestV4Base
    {
        [JsonPropertyName("req")]
        public RealtimeRqV4Node ReqParam { get; set; }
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
}
