/*
 * Response shapes deserialized with System.Text.Json. A status code and message wrap the data,
 * which holds a domain and a chart_list. Each chart entry has a header id, nullable min, max and
 * percentile values, and a list of bucket values.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Widgets.LineUp
{
    public class GridVisualDataModel
    {
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }

        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }

        [JsonPropertyName("data")]
        public VisualData Data { get; set; }
    }

    public class VisualData
    {
        [JsonPropertyName("domain")]
        public string Domain { get; set; }

        [JsonPropertyName("chart_list")]
        public List<ChartList> ChartList { get; set; }
    }

    public class ChartList
    {
        [JsonPropertyName("header_id")]
        public string HeaderID { get; set; }

        /// <summary>
        /// The bound values are nullable, so a missing key deserializes to null. UpdataPoint in
        /// MutilConditionFilter reads MinValue and MaxValue through .Value.
        /// </summary>
        [JsonPropertyName("min")]
        public double? MinValue { get; set; }

        [JsonPropertyName("max")]
        public double? MaxValue { get; set; }

        [JsonPropertyName("head_percentile")]
        public double? HeadPercentile { get; set; }

        [JsonPropertyName("tail_percentile")]
        public double? TailPercentile { get; set; }

        /// <summary>
        /// UpdataPoint draws one outline point per entry. A null or empty list gives a flat line
        /// instead.
        /// </summary>
        [JsonPropertyName("bucket_values")]
        public List<double> BucketValues { get; set; }

    }
}
