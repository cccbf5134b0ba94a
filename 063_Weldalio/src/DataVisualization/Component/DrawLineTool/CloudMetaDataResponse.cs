/*
 * Models the JSON reply that lists drawn lines by period and page, each with its line ID, version
 * and source, together with a numeric status code and message. Newtonsoft.Json maps every property
 * to the snake_case key named in its attribute.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class CloudMetaDataResponse
    {
        [JsonProperty("status_code")]
        public int Code { get; set; }
        [JsonProperty("status_msg")]
        public string Mssage { get; set; }
        /// <summary>
        /// Starts as an empty list, so a reply that omits the data key leaves Data empty instead of
        /// null.
        /// </summary>
        [JsonProperty("data")]
        public List<MetaDataResponseData> Data { get; set; } = new List<MetaDataResponseData>();
    }
    public class MetaDataResponseData
    {
        [JsonProperty("period")]
        public string Period { get; set; }
        [JsonProperty("page")]
        public string Page { get; set; } = string.Empty;
        [JsonProperty("lines")]
        public List<MetaDataLineModel> LineList { get; set; } = new List<MetaDataLineModel>();
    }
    public class MetaDataLineModel
    {
        [JsonProperty("line_id")]
        public long ID { get; set; }
        [JsonProperty("version")]
        public string Version { get; set; }
        [JsonProperty("source")]
        public int Source { get; set; } = 1; //画线来源：画线工具 1；跨周期画线 2
    }
}
