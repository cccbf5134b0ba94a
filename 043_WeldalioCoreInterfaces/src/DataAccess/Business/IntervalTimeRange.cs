using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// Time window of an interval (telsatix) query: its period type and a start/end pair or an offset.
    /// </summary>
    public class IntervalTimeRange
    {
        [JsonPropertyName("time_type")]
        public string TimeType { get; set; }

        [JsonPropertyName("start")]
        public string Start { get; set; }

        [JsonPropertyName("end")]
        public string End { get; set; }

        [JsonPropertyName("offset")]
        public string Offset { get; set; }
    }
}
