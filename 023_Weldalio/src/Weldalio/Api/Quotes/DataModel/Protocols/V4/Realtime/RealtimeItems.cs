/*
 * Plain Newtonsoft.Json data holders for V4 realtime payloads, with each property bound to a
 * snake_case JSON key through JsonProperty. A key missing from the JSON leaves the default value:
 * null for strings, lists and tokens, and 0 for the integers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime
{
    public class SymbolItem
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("value")]
        public List<string> Value { get; set; }
    }

    public class IndicatorItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("req_unique_id")]
        public string ReqUniqueId { get; set; }

        /// <summary>
        /// Kept as a raw JToken, so the attribute data is stored in whatever JSON shape it arrives,
        /// with no fixed type.
        /// </summary>
        [JsonProperty("attr")]
        public JToken Attr { get; set; }
    }

    public class SortItem
    {
        [JsonProperty("pos")]
        public int Pos { get; set; }

        [JsonProperty("order")]
        public string Order { get; set; }
    }

    public class PageInfo
    {
        [JsonProperty("begin")]
        public int Begin { get; set; }

        [JsonProperty("count")]
        public int Count { get; set; }
    }
}
