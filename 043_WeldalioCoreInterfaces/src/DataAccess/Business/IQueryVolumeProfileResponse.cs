/*
 * JSON reply for a volume profile: one code and market, their total volume and a list of price
 * levels, each with sell, buy, unknown and total counts. Each property is bound to its snake_case
 * or lower-case JSON name by JsonPropertyName.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public class IQueryVolumeProfileResponse
    {
        [JsonPropertyName("distribute")]
        public List<VolumeProfileDistribute> Distribute { get; set; }

        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("market")]
        public string Market { get; set; }

        /// <summary>
        /// Not nullable: when the JSON has no total_volume, System.Text.Json leaves this at 0.
        /// </summary>
        [JsonPropertyName("total_volume")]
        public int TotalVolume { get; set; }
    }

    /// <summary>
    /// Every member is nullable, so a level whose JSON lacks sell, buy, unknown or total reads null
    /// rather than 0.
    /// </summary>
    public class VolumeProfileDistribute
    {
        [JsonPropertyName("price")]
        public double? Price { get; set; }

        [JsonPropertyName("sell")]
        public int? Sell { get; set; }

        [JsonPropertyName("buy")]
        public int? Buy { get; set; }

        [JsonPropertyName("unknown")]
        public int? Unknown { get; set; }

        [JsonPropertyName("total")]
        public int? Total { get; set; }
    }
}
