using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// The specific (snapshot) query that the Telsatix provider serializes as JSON: code selectors
    /// and indexes, with optional page, sort and filters. Keys are the properties' names in the
    /// snake case of their parts (index_id, page_size ...).
    /// </summary>
    public class RequestSpecificDataModel : IQueryTelsatixSpecificParameters
    {
        [JsonPropertyName("code_selectors")]
        public SpecificCodeSelectors CodeSelectors { get; set; }

        [JsonPropertyName("indexes")]
        public List<SpecificIndexes> Indexes { get; set; }

        [JsonPropertyName("page_info")]
        public SpecificPageInfo PageInfo { get; set; }

        [JsonPropertyName("sort")]
        public List<SpecificSort> Sort { get; set; }

        [JsonPropertyName("filters")]
        public SpecificFilters Filters { get; set; }
    }
}
