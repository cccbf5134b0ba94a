using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// Comparison a filter applies to an index value.
    /// </summary>
    public class SpecificOperator
    {
        [JsonPropertyName("symbol")]
        public string Symbol { get; set; }

        [JsonPropertyName("value")]
        public object Value { get; set; }
    }
}
