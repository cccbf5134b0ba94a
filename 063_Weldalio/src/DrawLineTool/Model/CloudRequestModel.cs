/*
 * System.Text.Json bodies for syncing drawn lines with a cloud service: deleting lines, fetching
 * lines by id, uploading modified or new lines, a push payload and a timing report. Most bodies
 * carry market and hq_code, often with device_id, and group their lines by period and page. Every
 * string and list starts empty rather than null, so an unset field serializes as "" or [].
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.DrawLineTool.Model
{

    #region 删除划线
    /// <summary>
    /// Ids to delete are grouped per period and page, one DeleteRequestData per group.
    /// </summary>
    public class DeletelinesReuqest
    {
        [JsonPropertyName("market")]
        public string Market { get; set; } = string.Empty;

        [JsonPropertyName("hq_code")]
        public string Code { get; set; } = string.Empty;

        [JsonPropertyName("device_id")]
        public string DeviceID { get; set; } = string.Empty;

        [JsonPropertyName("lines")]
        public List<DeleteRequestData> Lines { get; set; } = new List<DeleteRequestData>();
    }

    public class DeleteRequestData
    {
        [JsonPropertyName("period")]
        public string Period { get; set; } = string.Empty;

        [JsonPropertyName("page")]
        public string Page { get; set; } = string.Empty;

        [JsonPropertyName("line_ids")]
        public List<long> IDs { get; set; } = new List<long>();
    }
    #endregion

    #region 获取云端划线数据
    /// <summary>
    /// Unlike the other requests, ids here form a flat list with no period or page grouping and no
    /// device id.
    /// </summary>
    public class DrawlineDownloadRequestModel
    {
        [JsonPropertyName("market")]
        public string Market { get; set; } = string.Empty;

        [JsonPropertyName("hq_code")]
        public string Code { get; set; } = string.Empty;

        [JsonPropertyName("line_list")]
        public List<long> LineList { get; set; } = new List<long>();
    }
    #endregion

    #region 上传已修改的一条划线
    public class ModifiedLinesRequest
    {
        [JsonPropertyName("market")]
        public string Market { get; set; } = string.Empty;

        [JsonPropertyName("hq_code")]
        public string Code { get; set; } = string.Empty;

        [JsonPropertyName("device_id")]
        public string DeviceID { get; set; } = string.Empty;

        [JsonPropertyName("lines")]
        public List<ModifiedRequestData> LineList { get; set; } = new List<ModifiedRequestData>();
    }

    /// <summary>
    /// Carries the version alongside the line_data string; the new-line body below carries source
    /// instead.
    /// </summary>
    public class ModifiedRequestData
    {
        /// <summary>
        /// line id
        /// </summary>
        [JsonPropertyName("line_id")]
        public long ID { get; set; }

        [JsonPropertyName("line_type")]
        public int LineType { get; set; }

        [JsonPropertyName("period")]
        public string Period { get; set; } = string.Empty;

        [JsonPropertyName("page")]
        public string Page { get; set; } = string.Empty;

        [JsonPropertyName("version")]
        public string Version { get; set; } = string.Empty;

        [JsonPropertyName("line_data")]
        public string LineXmlData { get; set; } = string.Empty;

    }
    #endregion

    #region 推送划线数据

    /// <summary>
    /// JSON names in this model and in PushLineData are camelCase (hqCode, lineIds, changeId),
    /// unlike the snake_case of the request bodies, and they must match exactly for the payload to
    /// bind.
    /// </summary>
    public class DrawlinePushDataModel
    {
        [JsonPropertyName("option")]
        public int Option { get; set; }

        [JsonPropertyName("oldSync")]
        public bool OldSync { get; set; }

        [JsonPropertyName("market")]
        public string Market { get; set; } = string.Empty;

        /// <summary>
        /// Code maps to hqCode here but to hq_code in the other bodies, so the same C# name
        /// serializes differently per type.
        /// </summary>
        [JsonPropertyName("hqCode")]
        public string Code { get; set; } = string.Empty;

        [JsonPropertyName("from")]
        public string From { get; set; } = string.Empty;

        [JsonPropertyName("lines")]
        public List<PushLineData> Lines { get; set; } = new List<PushLineData>();

        [JsonPropertyName("changeId")]
        public string ChangeID { get; set; } = string.Empty;

    }

    public class PushLineData
    {
        [JsonPropertyName("period")]
        public string Period { get; set; } = string.Empty;

        [JsonPropertyName("page")]
        public string Page { get; set; } = string.Empty;

        [JsonPropertyName("lineIds")]
        public List<long> IDs { get; set; } = new List<long>();

    }

    #endregion

    #region 上传新划线

    /// <summary>
    /// Same shape as ModifiedLinesRequest, except that each line has source instead of version.
    /// </summary>
    public class UploadNewLineRequest
    {
        [JsonPropertyName("market")]
        public string Market { get; set; } = string.Empty;

        [JsonPropertyName("hq_code")]
        public string Code { get; set; } = string.Empty;

        [JsonPropertyName("device_id")]
        public string DeviceID { get; set; } = string.Empty;

        [JsonPropertyName("lines")]
        public List<UploadLineMode> LineList { get; set; } = new List<UploadLineMode>();

    }

    public class UploadLineMode
    {
        /// <summary>
        /// line id
        /// </summary>
        [JsonPropertyName("line_id")]
        public long ID { get; set; }

        [JsonPropertyName("line_type")]
        public int LineType { get; set; }

        [JsonPropertyName("period")]
        public string Period { get; set; } = string.Empty;

        [JsonPropertyName("page")]
        public string Page { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to 1, the same default as MetaDataLineModel.Source.
        /// </summary>
        [JsonPropertyName("source")]
        public int Source { get; set; } = 1;

        [JsonPropertyName("line_data")]
        public string LineXmlData { get; set; } = string.Empty;

    }

    #endregion

    #region report

    /// <summary>
    /// Pairs a long client-side cost with a change id string; the properties ClinetCost and
    /// ChangedID map to client_cost and change_id.
    /// </summary>
    public class ReportSyncModel
    {
        /// <summary>
        /// 客户端耗时
        /// </summary>
        [JsonPropertyName("client_cost")]
        public long ClinetCost { get; set; }

        /// <summary>
        /// 变更ID
        /// </summary>
        [JsonPropertyName("change_id")]
        public string ChangedID { get; set; } = string.Empty;
    }

    #endregion

}
