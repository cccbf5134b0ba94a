/*
 * Models the reply to a line download. A status code and message wrap one data object naming the
 * market and quote code, and its list carries each line's ID, version and line data as a string.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class DownloadLinesResponse
    {
        [JsonProperty("status_code")]
        public int Code { get; set; }
        [JsonProperty("status_msg")]
        public string Mssage { get; set; }
        /// <summary>
        /// Initialized to an empty object, so Data is not null when the reply omits the data key.
        /// </summary>
        [JsonProperty("data")]
        public DownloadLineResponseData Data { get; set; } = new DownloadLineResponseData();
    }
    public class DownloadLineResponseData
    {
        [JsonProperty("market")]
        public string Market { get; set; }
        [JsonProperty("hq_code")]
        public string Code { get; set; }
        [JsonProperty("line_list")]
        public List<DownloadLineModel> LineList { get; set; } = new List<DownloadLineModel>();
    }
    public class DownloadLineModel
    {
        [JsonProperty("line_id")]
        public long ID { get; set; }
        [JsonProperty("version")]
        public string Version { get; set; }
        /// <summary>
        /// The line's content arrives as one string under line_data; nothing here parses it.
        /// </summary>
        [JsonProperty("line_data")]
        public string LineXmlData { get; set; }
    }
}
