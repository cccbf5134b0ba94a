/*
 * Pairs a market with its list of codes, serialised under the JSON keys market and codes.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Gms.Protocol.Request
{
    public class MarketCodesNode
    {
        [JsonPropertyName("market")]
        public string Market { get; set; }

        [JsonPropertyName("codes")]
        public List<string> Codes { get; set; }
    }
}
