using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// One index of a specific (screening) query, at a time stamp of a period type.
    /// </summary>
    public class SpecificIndexes
    {
        [JsonPropertyName("index_id")]
        public string IndexId { get; set; }

        [JsonPropertyName("time_type")]
        public string TimeType { get; set; }

        [JsonPropertyName("timestamp")]
        public string TimeStamp { get; set; }

        [JsonPropertyName("attribute")]
        public Dictionary<string, object> Attribute { get; set; }
    }
}
