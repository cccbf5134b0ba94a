/*
 * Holds the user identity fields, serialized as userid and account, that widget statistic records
 * inherit.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Sdk.Apm
{
    public class BaseStatisInfo
    {
        [JsonPropertyName("userid")]
        public string UserId { get; set; }


        [JsonPropertyName("account")]
        public string Account { get; set; }

    }
}
