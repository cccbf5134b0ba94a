/*
 * Holds one APM record as JSON-serializable strings: an id, a timestamp, a type, a serialized info
 * payload, and a string-keyed data map. GetDataLength reports the combined size of that map's
 * values.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Sdk.Apm
{
    public class ApmStatisticInfo
    {
        [JsonPropertyName("guid")]

        public string Guid { get; set; }


        [JsonPropertyName("time")]
        public string Time { get; set; }




        [JsonPropertyName("type")]
        public string Type { get; set; }




        [JsonPropertyName("info")]
        public string Info { get; set; }


        /// <summary>
        /// Adds up the character counts of all Data values, not bytes, and leaves keys out. An
        /// empty map gives 0.
        /// </summary>
        public int GetDataLength()
        {
            int cnt = 0;
            foreach (var item in Data.Values)
            {
                cnt += item.Length;
            }
            return cnt;
        }

        [JsonPropertyName("data")]
        public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>();

    }
}
