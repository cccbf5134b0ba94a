/*
 * Describes a three-level JSON reply: an envelope with a status code, a message and "data", a
 * middle object holding the "list" array, and the entries of that array. To reach an entry the
 * caller walks Data and then Values, and either one is null when its member is missing from the
 * payload.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json.Serialization;

namespace Weldalio.Core
{
    public class SelfStockVersionData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _StatusCode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _StatusMsg;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SelfStockVersionSecondData _Data;

        /// <summary>
        /// The status and message sit beside Data, so a reply can carry a status while Data is
        /// null.
        /// </summary>
        [JsonPropertyName("status_code")]
        public int StatusCode { get => this._StatusCode; set => this._StatusCode = value; }
        [JsonPropertyName("status_msg")]
        public string StatusMsg { get => _StatusMsg; set => _StatusMsg = value; }
        [JsonPropertyName("data")]
        public SelfStockVersionSecondData Data { get => _Data; set => _Data = value; }

    }

    public class SelfStockVersionSecondData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<SelfStockVersionItemData> _Values;
        [JsonPropertyName("list")]
        public List<SelfStockVersionItemData> Values { get => _Values; set => _Values = value; }
    }

    public class SelfStockVersionItemData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long _Timestamp;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _Version;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _Num;
        /// <summary>
        /// Both timestamps here arrive as 64-bit numbers, while CustomBlockVersionItemData keeps
        /// its deadline as a "time" string.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long _DeadlineTimestamp;
        [JsonPropertyName("timestamp")]
        public long Timestamp { get => this._Timestamp; set => this._Timestamp = value; }
        [JsonPropertyName("version")]
        public int Version { get => _Version; set => _Version = value; }
        [JsonPropertyName("num")]
        public int Num { get => this._Num; set => this._Num = value; }
        [JsonPropertyName("deadline_timestamp")]
        public long DeadlineTimestamp { get => _DeadlineTimestamp; set => _DeadlineTimestamp = value; }
    }

 
}
