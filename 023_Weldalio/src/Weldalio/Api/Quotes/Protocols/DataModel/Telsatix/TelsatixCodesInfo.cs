/*
 * Pairs a market name with its code strings, mapped by System.Text.Json to the "market" and
 * "codes" properties.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Telsatix
{
    public class TelsatixCodesInfo
    {
        [JsonPropertyName("market")]
        public string Market { get;set; }

        [JsonPropertyName("codes")]
        public List<string> Codes { get; set; }
    }
}
