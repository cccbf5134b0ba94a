/*
 * Maps a compact JSON item with one-letter keys M, C, P and T onto market, code, price and date
 * strings.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Core
{
    public class SelfStockAttributeItem
    {
        [JsonPropertyName("M")]
        public string Market { get; set; }
        [JsonPropertyName("C")]
        public string Code { get; set; }
        [JsonPropertyName("P")]
        public string Price { get; set; }
        [JsonPropertyName("T")]
        public string Date { get; set; }
    }
}
