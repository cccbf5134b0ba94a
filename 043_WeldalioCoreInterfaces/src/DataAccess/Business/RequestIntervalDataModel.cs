using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// The interval query that the Telsatix provider serializes as JSON: a time range and the
    /// indexes asked for over it (the keys its reply, ResponseIntervalData, uses).
    /// </summary>
    public class RequestIntervalDataModel : IQueryTelsatixIntervalParameters
    {
        [JsonPropertyName("time_range")]
        public IntervalTimeRange TimeRange { get; set; }

        [JsonPropertyName("indexes")]
        public List<IntervalIndex> Indexes { get; set; }
    }
}
