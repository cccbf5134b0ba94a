/*
 * JSON shapes for a status reply: a numeric status code and a message wrap a data object whose
 * conf_content arrives as a plain string, and a separate image entry pairs an image value with a
 * link.
 */
using Weldalio.Api.Quotes.Protocols.Api.Request;
using Weldalio.Core.Interfaces;
using System.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Core.Extension;
using Weldalio.Core;
using Microsoft.Win32;
using IronPython.Runtime.Operations;

namespace Weldalio.Sdk.Datas.OperationProtocol
{
    #region Operation Model

    internal class ResponseData
    {
        [JsonPropertyName("status_code")]
        public long StatusCode { get; set; }

        [JsonPropertyName("status_msg")]
        public string? StatusMsg { get; set; }

        [JsonPropertyName("data")]
        public ConfigData? Data { get; set; }
    }
    internal class ConfigData
    {
        [JsonPropertyName("conf_content")]
        public string? ConfContent { get; set; }
    }
    internal class ImageConfig
    {
        [JsonPropertyName("img")]
        public string? Image { get; set; }

        /// <summary>
        /// The h5url key binds to the property named Link.
        /// </summary>
        [JsonPropertyName("h5url")]
        public string? Link { get; set; }
    }


    #endregion
}
