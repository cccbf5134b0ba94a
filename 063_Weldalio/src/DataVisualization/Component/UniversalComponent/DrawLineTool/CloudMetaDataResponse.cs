/*
 * Shapes the JSON reply of the drawn-line metadata service: a status code and message plus a list
 * of entries, each tagged with a period and a page and holding its lines. JSON fields that are
 * absent leave these empty defaults in place.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class CloudMetaDataResponse
    {
        [JsonProperty("status_code")]
        public int Code { get; set; }

        [JsonProperty("status_msg")]
        public string Mssage { get; set; } = string.Empty;

        [JsonProperty("data")]
        public List<MetaDataResponseData> Data { get; set; } = new List<MetaDataResponseData>();
    }

    public class MetaDataResponseData
    {
        [JsonProperty("period")]
        public string Period { get; set; } = string.Empty;

        [JsonProperty("page")]
        public string Page { get; set; } = string.Empty;

        [JsonProperty("lines")]
        public List<MetaDataLineModel> LineList { get; set; } = new List<MetaDataLineModel>();
    }
}
