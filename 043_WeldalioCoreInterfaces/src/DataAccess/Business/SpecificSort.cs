using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// Sort of a specific query by the index at position Idx.
    /// </summary>
    public class SpecificSort
    {
        [JsonPropertyName("idx")]
        public int Idx { get; set; }

        [JsonPropertyName("type")]
        public string Type { get; set; }
    }
}
