/*
 * JSON model of the maximum, average and minimum target prices, each kept as a string for the
 * caller to parse.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public class TargetPriceForecast
    {
        [JsonPropertyName("maxTargetPrice")]
        public string MaxTargetPrice { get; set; }

        [JsonPropertyName("avgTargetPrice")]
        public string AvgTargetPrice { get; set; }

        [JsonPropertyName("minTargetPrice")]
        public string MinTargetPrice { get; set; }
    }
}
