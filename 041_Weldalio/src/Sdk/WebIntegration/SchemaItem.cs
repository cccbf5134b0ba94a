/*
 * Maps scheme records to and from JSON through explicit camelCase property names, and defines a
 * string-keyed dictionary type for field data.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Security.Cryptography;
using Weldalio.Table.BaseModel;
namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// 不要用JsonObject,大小写问题,会出现明明有数据,但是所有属性为null,反馈为空数据
    /// </summary>
    class WebSchemeItem
    {
        [JsonPropertyName("schemeId")]
        public string SchemeId { get; set; }
        /// <summary>
        /// Falls back to "-1" when the JSON omits sourceId.
        /// </summary>
        [JsonPropertyName("sourceId")]
        public string SourceId { get; set; } = "-1";
        /// <summary>
        /// Falls back to "user" when the JSON omits sourceType.
        /// </summary>
        [JsonPropertyName("sourceType")]
        public string SourceType { get; set; } = "user";
        [JsonPropertyName("isCurrent")]
        public int IsCurrent { get; set; }
        [JsonPropertyName("schemeName")]
        public string SchemeName { get; set; }

    }

    /// <summary>
    /// Inherits Dictionary so any field name can map to an untyped value.
    /// </summary>
    class WebFieldInfo : Dictionary<string, object>
    {

    }
}
