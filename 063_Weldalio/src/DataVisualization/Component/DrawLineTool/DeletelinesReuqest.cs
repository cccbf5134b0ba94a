/*
 * Request body for deleting lines. It names the market, quote code and device, then groups line
 * IDs by period and page so one request can remove lines from several periods at once.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class DeletelinesReuqest
    {
        [JsonProperty("market")]
        public string Market { get; set; }
        [JsonProperty("hq_code")]
        public string Code { get; set; }
        [JsonProperty("device_id")]
        public string DeviceID { get; set; }
        [JsonProperty("lines")]
        public List<DeleteRequestData> Lines { get; set; } = new List<DeleteRequestData>();
    }
    public class DeleteRequestData
    {
        [JsonProperty("period")]
        public string Period { get; set; }
        /// <summary>
        /// Defaults to an empty string, so an unset page serializes as "" rather than null.
        /// </summary>
        [JsonProperty("page")]
        public string Page { get; set; } = string.Empty;
        [JsonProperty("line_ids")]
        public List<long> IDs { get; set; } = new List<long>();
    }
}
