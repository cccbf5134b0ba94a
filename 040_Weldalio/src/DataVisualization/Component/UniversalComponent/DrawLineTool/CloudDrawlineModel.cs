/*
 * Declares the JSON shapes for cloud draw-line traffic: a share payload that describes one
 * instrument, period and time span with its lines, plus an upload request and a sync report. The
 * share types carry System.Text.Json names and the upload and sync types carry Newtonsoft names.
 * Each type therefore gets its intended keys only through the library its attributes belong to,
 * because the other library ignores those attributes and uses the property names instead.
 */
using System.Collections.Generic;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// Every string defaults to empty and Lines to an empty list, so a payload with those keys
    /// missing still deserializes without nulls in them.
    /// </summary>
    public class DrawLineShareInfoModel
    {
        [System.Text.Json.Serialization.JsonPropertyName("codeName")]
        public string CodeName { get; set; } = string.Empty;

        [System.Text.Json.Serialization.JsonPropertyName("code")]
        public string Code { get; set; } = string.Empty;

        [System.Text.Json.Serialization.JsonPropertyName("market")]
        public string Market { get; set; } = string.Empty;

        [System.Text.Json.Serialization.JsonPropertyName("marketNumber")]
        public string MarketNumber { get; set; } = string.Empty;

        [System.Text.Json.Serialization.JsonPropertyName("period")]
        public string Period { get; set; } = string.Empty;

        [System.Text.Json.Serialization.JsonPropertyName("periodName")]
        public string PeriodName { get; set; } = string.Empty;

        [System.Text.Json.Serialization.JsonPropertyName("startTime")]
        public string StartTime { get; set; } = string.Empty;

        [System.Text.Json.Serialization.JsonPropertyName("endTime")]
        public string EndTime { get; set; } = string.Empty;

        [System.Text.Json.Serialization.JsonPropertyName("pic")]
        public string Picture { get; set; } = string.Empty;

        [System.Text.Json.Serialization.JsonPropertyName("lines")]
        public List<SharedDrawlineXMLData> Lines { get; set; } = new List<SharedDrawlineXMLData>();
    }

    public class SharedDrawlineXMLData
    {
        [System.Text.Json.Serialization.JsonPropertyName("line_type")]
        public int LineType { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("page")]
        public string Page { get; set; } = string.Empty;

        /// <summary>
        /// Each shared line's geometry travels as a single string under line_data rather than as
        /// nested JSON.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("line_data")]
        public string XmlData { get; set; } = string.Empty;
    }

    //上传新画线
    public class UploadNewLineRequest
    {
        [Newtonsoft.Json.JsonProperty("market")]
        public string Market { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("hq_code")]
        public string Code { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("device_id")]
        public string DeviceID { get; set; } = string.Empty;

        /// <summary>
        /// An empty list still serializes under lines as an empty array.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("lines")]
        public List<UploadLineMode> LineList { get; set; } = new List<UploadLineMode>();
    }

    public class UploadLineMode
    {
        [Newtonsoft.Json.JsonProperty("line_id")]
        public long ID { get; set; }

        [Newtonsoft.Json.JsonProperty("line_type")]
        public int LineType { get; set; }

        [Newtonsoft.Json.JsonProperty("period")]
        public string Period { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("page")]
        public string Page { get; set; } = string.Empty;

        /// <summary>
        /// Source starts at 1, so it is sent as 1 unless a caller sets it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("source")]
        public int Source { get; set; } = 1;

        [Newtonsoft.Json.JsonProperty("line_data")]
        public string LineXmlData { get; set; } = string.Empty;
    }

    public class ReportSyncModel
    {
        [Newtonsoft.Json.JsonProperty("client_cost")]
        public long ClinetCost { get; set; }

        [Newtonsoft.Json.JsonProperty("change_id")]
        public string ChangedID { get; set; } = string.Empty;
    }
}
