using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// Codes ("market:code") and the indexes asked for them in an interval query.
    /// </summary>
    public class IntervalIndex
    {
        [JsonPropertyName("codes")]
        public List<string> Codes { get; set; }

        [JsonPropertyName("index_info")]
        public List<IntervalIndexinfo> IndexInfos { get; set; }
    }
}
