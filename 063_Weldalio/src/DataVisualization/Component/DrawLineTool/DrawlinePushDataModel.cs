/*
 * Payload describing a pushed line change for one market and code: the operation, the affected
 * line IDs grouped by period and page, a count and a sync flag.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class DrawlinePushDataModel
    {
        [JsonProperty("market")]
        public string Market { get; set; }
        /// <summary>
        /// Keys here are camelCase (hqCode, lineIds), unlike the snake_case request bodies, so the
        /// shapes are not interchangeable.
        /// </summary>
        [JsonProperty("hqCode")]
        public string Code { get; set; }
        [JsonProperty("from")]
        public string From { get; set; }//操作类型 上传-upload，删除-delete
        [JsonProperty("lines")]
        public List<PushLineData> Lines { get; set; }
        [JsonProperty("option")]
        public int Option { get; set; }//操作数量 上传-1，删除-lines count
        [JsonProperty("oldSync")]
        public bool OldSync { get; set; }//旧版是否显示 true-转换中(隐藏画线)，false-转换结束(可以显示画线)
    }
    public class PushLineData
    {
        [JsonProperty("period")]
        public string Period { get; set; }
        [JsonProperty("page")]
        public string Page { get; set; } = string.Empty;
        [JsonProperty("lineIds")]
        public List<long> IDs { get; set; } = new List<long>();
    }
}
