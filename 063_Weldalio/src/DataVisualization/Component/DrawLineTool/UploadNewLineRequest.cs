/*
 * Upload request body carrying the market, quote code and device ID plus the lines to store, each
 * an UploadLineMode, under snake_case keys.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class UploadNewLineRequest
    {
        [JsonProperty("market")]
        public string Market { get; set; }
        [JsonProperty("hq_code")]
        public string Code { get; set; }
        [JsonProperty("device_id")]
        public string DeviceID { get; set; }
        [JsonProperty("lines")]
        public List<UploadLineMode> LineList { get; set; } = new List<UploadLineMode>();
    }
}
