using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// Page of rows asked for in a specific query.
    /// </summary>
    public class SpecificPageInfo
    {
        [JsonPropertyName("page_size")]
        public string PageSize { get; set; }

        [JsonPropertyName("page_begin")]
        public string PageBegin { get; set; }
    }
}
