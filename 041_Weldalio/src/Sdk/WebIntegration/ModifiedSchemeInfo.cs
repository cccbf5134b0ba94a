/*
 * Carries a scheme identifier, read and written in JSON as schemeId, with an item list that starts
 * empty rather than null.
 */
using Weldalio.Table.BaseModel;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Sdk.WebIntegration
{
    class ModifiedSchemeInfo
    {
        [JsonPropertyName("schemeId")]
        public string Id { get; set; }
        public List<ModifiedSchemeItemInfo> list { get; set; } = new List<ModifiedSchemeItemInfo>();
    }
}
