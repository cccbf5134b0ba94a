/*
 * Defines the Json.NET shapes of an order-level response: a status code wrapping one market, code
 * and side record, whose list holds per-price levels with counts, quantities and a queue of raw
 * strings. The JsonProperty attributes map the snake_case and lowercase JSON names onto these
 * properties, and the OrderLevelData and OrderLevel constructors turn these objects into interface
 * types.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Weldalio.Core.Interfaces
{
    public class JsonOrderLevelResponse
    {
        [JsonProperty("status_code")]
        public int StatusCode { get; set; }
        
        [JsonProperty("data")]
        public JsonOrderLevelData Data { get; set; }
    }

    public class JsonOrderLevelData
    {
        [JsonProperty("market")]
        public string Market { get; set; }
        
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("orderside")] 
        public int OrderSide { get; set; }

        [JsonProperty("orderlevels")]
        public List<JsonOrderLevel> OrderLevels { get; set; }
    }
    
    public class JsonOrderLevel
    {
        [JsonProperty("orderlevel")] 
        public int OrderLevelId { get; set; }

        [JsonProperty("price")]
        public decimal Price { get; set; }

        [JsonProperty("total_count")]
        public int TotalCount { get; set; }

        [JsonProperty("total_quantity")]
        public int TotalQuantity { get; set; }

        [JsonProperty("total_large_count")] 
        public int TotalLargeCount { get; set; }

        [JsonProperty("total_large_quantity")]
        public int TotalLargeQuantity { get; set; }

        /// <summary>
        /// Each entry stays as raw text here; OrderLevel splits it on '$' into a packed number and
        /// a Unix timestamp.
        /// </summary>
        [JsonProperty("ordersque")]
        public List<string> OrderQueue { get; set; }
    }
}
