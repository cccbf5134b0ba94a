/*
 * Shape of a self group change push: product type, data type code, user id, and a BoardUpdateData
 * holding a version string and a modify payload of any JSON kind.
 */
using System.Text.Json.Serialization;


namespace Weldalio.PPC
{
    public class SelfBlock: IParseData
    {
        [JsonPropertyName("proType")]
        public string ProType { get; set; }
        /// <summary>
        /// Compared with UpdateType.VersionUpdate to decide whether the user check is skipped.
        /// </summary>
        [JsonPropertyName("dataType")]
        public int DataType { get; set; }
        [JsonPropertyName("data")]
        public BoardUpdateData Data { get; set; }
        [JsonPropertyName("usrid")]
        public string Usrid { get; set; }
    }

    public class BoardUpdateData
    {
        [JsonPropertyName("ver")]
        public string Version { get; set; }
        [JsonPropertyName("modify")]
        public object Modify { get; set; }
    }
}
