/*
 * System.Text.Json shapes for a cloud response listing line metadata. A status code and message
 * wrap a list of period/page groups, and each group holds line ids with their source and version.
 * When a field is absent from the payload, the initializers leave empty strings, empty lists and a
 * source of 1.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.DrawLineTool.Model
{
    public class CloudMetaDataResponse
    {
        [JsonPropertyName("status_code")]
        public int Code { get; set; }

        [JsonPropertyName("status_msg")]
        public string Mssage { get; set; } = string.Empty;

        [JsonPropertyName("data")]
        public List<MetaDataResponseData> Data { get; set; } = new List<MetaDataResponseData>();
    }

    public class MetaDataResponseData
    {
        [JsonPropertyName("period")]
        public string Period { get; set; } = string.Empty;

        [JsonPropertyName("page")]
        public string Page { get; set; } = string.Empty;

        [JsonPropertyName("lines")]
        public List<MetaDataLineModel> LineList { get; set; } = new List<MetaDataLineModel>();

    }

    public class MetaDataLineModel
    {
        /// <summary>
        /// line id
        /// </summary>
        [JsonPropertyName("line_id")]
        public long ID { get; set; }

        [JsonPropertyName("source")]
        public int Source { get; set; } = 1;

        [JsonPropertyName("version")]
        public string Version { get; set; } = string.Empty;

    }
}
