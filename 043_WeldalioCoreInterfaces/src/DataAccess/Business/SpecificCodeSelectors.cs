using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// Codes a specific query includes, excludes or intersects with.
    /// </summary>
    public class SpecificCodeSelectors
    {
        [JsonPropertyName("include")]
        public List<SpecificCodeFilter> Include { get; set; }

        [JsonPropertyName("exclude")]
        public List<SpecificCodeFilter> Exclude { get; set; }

        [JsonPropertyName("intersection")]
        public List<SpecificCodeFilter> Intersection { get; set; }
    }
}
