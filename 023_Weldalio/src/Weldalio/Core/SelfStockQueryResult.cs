/*
 * Describes the JSON reply of a query and one attribute record. The envelope holds a status code,
 * a message and a SelfStockQueryResultData under "data". SelfStockAttributeItem stands alone and
 * none of the other types here refers to it. Every property is plain get/set storage, so the
 * caller must do any validation or parsing.
 */
using System.Diagnostics;
using System.Text.Json.Serialization;

namespace Weldalio.Core
{
    public class SelfStockQueryResult
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _StatusCode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _StatusMsg;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SelfStockQueryResultData _Data;

        [JsonPropertyName("status_code")]
        public int StatusCode { get => this._StatusCode; set => this._StatusCode = value; }
        [JsonPropertyName("status_msg")]
        public string StatusMsg { get => _StatusMsg; set => _StatusMsg = value; }
        /// <summary>
        /// Null when the payload has no "data" member, so callers must check it before reading its
        /// fields.
        /// </summary>
        [JsonPropertyName("data")]
        public SelfStockQueryResultData Data { get => _Data; set => _Data = value; }
    }

    public class SelfStockQueryResultData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Selfstock;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _ModifyTime;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _version;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _Count;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _MergeStatus;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _AlerText;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _TopList;

        /// <summary>
        /// Held as one raw string; any structure inside it is not parsed here.
        /// </summary>
        [JsonPropertyName("selfstock")]
        public string Selfstock { get => this._Selfstock; set => this._Selfstock = value; }
        /// <summary>
        /// The wire name "rtime" binds to ModifyTime, and the text is stored unparsed.
        /// </summary>
        [JsonPropertyName("rtime")]
        public string ModifyTime { get => this._ModifyTime; set => this._ModifyTime = value; }

        /// <summary>
        /// The property name is lowercase, so C# callers must write version, not Version.
        /// </summary>
        [JsonPropertyName("version")]
        public int version { get => _version; set => _version = value; }
        [JsonPropertyName("num")]
        public int Count { get => this._Count; set => this._Count = value; }
        [JsonPropertyName("merge_status")]
        public int MergeStatus { get => this._MergeStatus; set => this._MergeStatus = value; }
        /// <summary>
        /// Reads "alert_text" into a backing field spelled _AlerText; callers use the AlertText
        /// property.
        /// </summary>
        [JsonPropertyName("alert_text")]
        public string AlertText { get => _AlerText; set => _AlerText = value; }
        [JsonPropertyName("tops")]
        public string TopList { get => this._TopList; set => this._TopList = value; }
    }




    public class SelfStockAttributeItem
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Market;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Code;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Price;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Date;

        /// <summary>
        /// The one-letter wire names M, C, P and T bind to Market, Code, Price and Date. All four
        /// stay strings, so the caller must parse the price and the date.
        /// </summary>
        [JsonPropertyName("M")]
        public string Market { get => this._Market; set => this._Market = value; }
        [JsonPropertyName("C")]
        public string Code { get => this._Code; set => this._Code = value; }
        [JsonPropertyName("P")]
        public string Price { get => this._Price; set => this._Price = value; }
        [JsonPropertyName("T")]
        public string Date { get => this._Date; set => this._Date = value; }
    }
}
