using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// Filter on the index at position IndexSubscript.
    /// </summary>
    public class SpecificFilters
    {
        [JsonPropertyName("index_subscript")]
        public int IndexSubscript { get; set; }

        [JsonPropertyName("operator")]
        public SpecificOperator Operator { get; set; }
    }
}
