/*
 * Request shapes for syncing drawn lines, written by Newtonsoft.Json under the snake_case names in
 * the JsonProperty attributes. UploadLineMode describes one line to upload, with Page defaulting
 * to empty and Source to 1. ModifiedLinesRequest groups ModifiedRequestData rows under a market,
 * code and device, and each row adds a version string. AnchorPointModel pairs a point with a
 * key-point flag that defaults to true and has no JSON names.
 */
using System;
using System.Collections.Generic;
using Weldalio.Sdk;
using Newtonsoft.Json;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class UploadLineMode
    {
        [JsonProperty("line_id")]
        public long ID { get; set; }

        [JsonProperty("period")]
        public string Period { get; set; }

        [JsonProperty("page")]
        public string Page { get; set; } = string.Empty;

        [JsonProperty("line_type")]
        public Int32 LineType { get; set; }

        [JsonProperty("line_data")]
        public string LineXmlData { get; set; }

        [JsonProperty("source")]
        public Int32 Source { get; set; } = 1;
    }

    public class ModifiedLinesRequest
    {
        [JsonProperty("market")]
        public string Market { get; set; }

        [JsonProperty("hq_code")]
        public string Code { get; set; }

        [JsonProperty("device_id")]
        public string DeviceID { get; set; }

        /// <summary>
        /// The list starts empty, so rows can be added directly, and a request with no rows is
        /// written as an empty array rather than null.
        /// </summary>
        [JsonProperty("lines")]
        public List<ModifiedRequestData> LineList { get; set; } = new List<ModifiedRequestData>();
    }

    public class ModifiedRequestData
    {

        [JsonProperty("line_id")]
        public long ID { get; set; }

        [JsonProperty("period")]
        public string Period { get; set; }

        [JsonProperty("page")]
        public string Page { get; set; }

        [JsonProperty("line_type")]
        public Int32 LineType { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }


        [JsonProperty("line_data")]
        public string LineXmlData { get; set; }
    }

    public class AnchorPointModel
    {
        public System.Windows.Point Point { get; set; }

        public bool IsKeyPoint { get; set; } = true;
    }

}
