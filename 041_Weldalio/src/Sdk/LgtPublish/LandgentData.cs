/*
 * JSON request and reply shapes, bound to their keys through JsonPropertyName. One request carries
 * a base64 string with cut, thumb, position and water settings, and its reply wraps a result
 * object with an error message and code. A publish reply describes a published item by its ids,
 * type, content, source name, IP, valid flag and two time stamps, and an extra-info model lists
 * attached image URLs.
 */
using Weldalio.Api.Quotes.Protocols.Api.Request;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Weldalio.Sdk.LgtPublish
{
    #region data model
    class ResponseBase64UploadModel
    {
        [JsonPropertyName("result")]
        public ResponseBase64UploadDataModel Data { get; set; }
        [JsonPropertyName("errorMsg")]
        public string ErrorMsg { get; set; }
        /// <summary>
        /// Nullable, so a reply without errorCode reads as null rather than 0.
        /// </summary>
        [JsonPropertyName("errorCode")]
        public long? ErrorCode { get; set; }
    }

    /// <summary>
    /// Every setting here, including x, y and the cut sizes, is a string, so it serializes as JSON
    /// text, e.g. "10" rather than 10.
    /// </summary>
    class RequestBase64UploadModel
    {

        [JsonPropertyName("appName")]
        public string AppName { get; set; }

        [JsonPropertyName("appCode")]
        public string AppCode { get; set; }

        [JsonPropertyName("base64str")]
        public string Base64str { get; set; }

        [JsonPropertyName("cutheight")]
        public string Cutheight { get; set; }

        [JsonPropertyName("cut")]
        public string Cut { get; set; }

        [JsonPropertyName("thumb")]
        public string Thumb { get; set; }

        [JsonPropertyName("x")]
        public string X { get; set; }

        [JsonPropertyName("y")]
        public string Y { get; set; }

        [JsonPropertyName("cutwidth")]
        public string Cutwidth { get; set; }

        [JsonPropertyName("watertype")]
        public string Watertype { get; set; }
        [JsonPropertyName("water")]
        public string Water { get; set; }
    }
    class ResponseLgtPublishData
    {
        [JsonPropertyName("pid")]
        public long PID { get; set; }
        [JsonPropertyName("uid")]
        public long UId { get; set; }
        /// <summary>
        /// fid and from_id are nullable, so missing or null keys stay null, while missing keys in
        /// the non-nullable longs read as 0.
        /// </summary>
        [JsonPropertyName("fid")]
        public long? FId { get; set; }
        [JsonPropertyName("type")]
        public long Type { get; set; }
        [JsonPropertyName("biz_type")]
        public long BizType { get; set; }
        [JsonPropertyName("content")]
        public string Content { get; set; }
        [JsonPropertyName("from_id")]
        public long? FromId { get; set; }
        [JsonPropertyName("from")]
        public string ClientName { get; set; }
        [JsonPropertyName("ip")]
        public string PublishIP { get; set; }
        [JsonPropertyName("valid")]
        public long Valid { get; set; }
        [JsonPropertyName("ctime")]
        public long PublishTime { get; set; }
        [JsonPropertyName("mtime")]
        public long UpdateTime { get; set; }
    }

    class RequestLgtPublishExtInfoModel
    {
        /// <summary>
        /// Both the attachment object and its URL list start non-null, so a fresh model serializes
        /// as {"att_img":{"img_urls":[]}} instead of nulls.
        /// </summary>
        [JsonPropertyName("att_img")]
        public RequestImageUrlModel AttachImage { get; set; } = new RequestImageUrlModel();
    }
    class RequestImageUrlModel
    {
        [JsonPropertyName("img_urls")]
        public List<string> Urls { get; set; } = new List<string>();
    }
    #endregion
}
