/*
 * A request body whose two string properties serialize under the JSON names active_time and
 * expire_date.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Widgets.SecurityHeader
{
    internal class ActivateLevel2RequestModel
    {
        [JsonPropertyName("active_time")]
        public string ActivateTime { get; set; }

        [JsonPropertyName("expire_date")]
        public string ExpireDate { get; set; }
    }
}
