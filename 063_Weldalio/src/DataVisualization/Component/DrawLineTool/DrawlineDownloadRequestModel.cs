/*
 * Request body that asks for specific lines by numeric ID for one market and quote code, using
 * snake_case keys.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class DrawlineDownloadRequestModel
    {
        [JsonProperty("market")]
        public string Market { get; set; }
        [JsonProperty("hq_code")]
        public string Code { get; set; }
        [JsonProperty("line_list")]
        public List<long> LineList { get; set; } = new List<long>();
    }
}
