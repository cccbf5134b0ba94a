/*
 * Maps a JSON response envelope with a numeric code, a message text and a boolean data field to
 * properties, binding each one by its lower-case JSON name.
 */
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using Weldalio.Core.Auth;
using Weldalio.Core.Auth.V1;
using Weldalio.Context.Misc;
using System.Net.Http.Headers;
using System.Collections.Concurrent;
using System.Net.Http;

namespace Weldalio.Sdk.CMEBusiness
{
    #region Request/ResponseModel
    //通用结果 
    internal class CMETrialResponse {
        [JsonPropertyName("code")]
        public int Code { get; set; }
        [JsonPropertyName("msg")]
        public string Msg { get; set; }
        /// <summary>
        /// Data is bound as bool, so a JSON data value of another type makes System.Text.Json
        /// deserialization fail.
        /// </summary>
        [JsonPropertyName("data")]
        public bool Data { get; set; }
    }
    #endregion
}
