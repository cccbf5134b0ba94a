/*
 * Data shapes for JSON payloads read with System.Text.Json: a version list with a return code, the
 * entries of that list, an error reply with a status code and message, and a record made only of
 * fields. JsonPropertyName binds each wire name to a property. The backing fields are hidden from
 * the debugger, so only the properties show there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using System.Text.Json.Serialization;

namespace Weldalio.Core
{
    public class CustomBlockVersion
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _StatusCode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<CustomBlockVersionItemData> _Values;
        /// <summary>
        /// Bound to "retcode", while CustomBlockVersionRevertErrorHttpResponse below reads its code
        /// from "status_code".
        /// </summary>
        [JsonPropertyName("retcode")]
        public int StatusCode { get => this._StatusCode; set => this._StatusCode = value; }
        [JsonPropertyName("hisList")]
        public List<CustomBlockVersionItemData> Values { get => _Values; set => _Values = value; }

    }

    public class CustomBlockVersionItemData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DeadlineTimestamp;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _Version;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _Num;
        /// <summary>
        /// Kept as the raw "time" string; nothing here parses it into a date.
        /// </summary>
        [JsonPropertyName("time")]
        public string DeadlineTimestamp { get => this._DeadlineTimestamp; set => this._DeadlineTimestamp = value; }
        [JsonPropertyName("version")]
        public int Version { get => _Version; set => _Version = value; }
        [JsonPropertyName("blockNum")]
        public int Num { get => this._Num; set => this._Num = value; }


    }
    public class CustomBlockVersionRevertErrorHttpResponse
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



    /// <summary>
    /// Has no JSON attributes and uses public fields, so System.Text.Json skips these fields unless
    /// field inclusion is turned on.
    /// </summary>
    public class CustomItemsListData
    {
        public String TimeStamp;
        public Int64 VersionID;
        public Int64 Count;
        public DateTime DeadTime;
    }
}
