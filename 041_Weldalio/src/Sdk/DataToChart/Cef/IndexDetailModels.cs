using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Sdk.DataToChart.Cef
{
    /// <summary>
    /// The index detail service's reply to DataToChartConfig.RequestHeaderIndexInfoAsync: its "data" holds the
    /// "index_info" list (the snake case of the request's own names).
    /// </summary>
    public class GridHeaderIndexModel
    {
        [JsonPropertyName("data")]
        public GridHeaderIndex Data { get; set; }
    }

    /// <summary>One index's chart settings in the reply, matched to its request by the prefixed index id.</summary>
    public class IndexInfo
    {
        /// <summary>The id as requested ("iwc_…" or "hq_…").</summary>
        [JsonPropertyName("index_id")]
        public string IndexID { get; set; }

        [JsonPropertyName("period")]
        public string Period { get; set; }

        [JsonPropertyName("value_type")]
        public string ValueType { get; set; }

        /// <summary>Seconds between refreshes, as text.</summary>
        [JsonPropertyName("update_time")]
        public string UpdateTime { get; set; }

        [JsonPropertyName("extra"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public ExtraData Extra { get; set; }
    }

    /// <summary>An index's extra data: the unit of its values.</summary>
    public class ExtraData
    {
        [JsonPropertyName("unit")]
        public string Unit { get; set; }
    }
}
