/*
 * Stores three strings serialized by Newtonsoft.Json under snake_case keys, each initialized to
 * empty rather than null.
 */
using Newtonsoft.Json;

namespace Weldalio.Sdk
{
    internal class WeeklyBsRefreshState
    {
        [JsonProperty("week_key")]
        public string WeekKey { get; set; } = string.Empty;

        [JsonProperty("last_result")]
        public string LastResult { get; set; } = string.Empty;

        [JsonProperty("last_time")]
        public string LastTime { get; set; } = string.Empty;
    }
}
