/*
 * Binds the "status_code" and "status_msg" members of an error reply to two properties. It has the
 * same shape as CustomBlockVersionRevertErrorHttpResponse but is a separate type.
 */
using System.Diagnostics;
using System.Text.Json.Serialization;
using Weldalio.Core.Data;
using Weldalio.Core.DataModel;

namespace Weldalio.Core
{
    public class SelfStockVersionRevertErrorHttpResponse
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _StatusCode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _StatusMsg;

        [JsonPropertyName("status_code")]
        public int StatusCode { get => this._StatusCode; set => this._StatusCode = value; }
        [JsonPropertyName("status_msg")]
        public string StatusMsg { get => _StatusMsg; set => _StatusMsg = value; }
    }
}
