using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// Codes of one kind (stock_code, block_code, hq_block_code) in a code selector.
    /// </summary>
    public class SpecificCodeFilter
    {
        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonPropertyName("values")]
        public List<string> Values { get; set; }
    }
}
