/*
 * Shape of a drawn-line sync push: the instrument as market and quote code, its origin, an option
 * number, a change id, an old-sync flag and a list of PushLineData groups, each naming a period, a
 * page and the ids of its lines.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.PPC
{
    public class PushLineData
    {
        [JsonPropertyName("period")]
        public string Period { get; set; }
        [JsonPropertyName("page")]
        public string Page { get; set; }
        [JsonPropertyName("lineIds")]
        public List<string> IDs { get; set; } = new List<string>();
    }
    public class DrawlinePushDataModel : IParseData
    {
        [JsonPropertyName("market")]
        public string Market { get; set; }
        [JsonPropertyName("hqCode")]
        public string Code { get; set; }
        [JsonPropertyName("from")]
        public string From { get; set; }
        [JsonPropertyName("option")]
        public int Option { get; set; }
        /// <summary>
        /// Same empty-list default as IDs when lines is absent.
        /// </summary>
        [JsonPropertyName("lines")]
        public List<PushLineData> Lines { get; set; } = new List<PushLineData>();
        [JsonPropertyName("oldSync")]
        public bool OldSync { get; set; }
        [JsonPropertyName("changeId")]
        public string ChangeID { get; set; }
    }
}
