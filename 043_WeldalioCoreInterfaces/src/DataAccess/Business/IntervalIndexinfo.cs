using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// One index asked for in an interval query, with its attributes.
    /// </summary>
    public class IntervalIndexinfo
    {
        [JsonPropertyName("index_id")]
        public string IndexId { get; set; }

        [JsonPropertyName("attribute")]
        public Dictionary<string, object> Attributes { get; set; }
    }
}
