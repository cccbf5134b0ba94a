using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 代码匹配结果。
    /// </summary>
    public class CodeMatch
    {
        /// <summary>代码列表</summary>
        [JsonPropertyName("codes")]
        public List<string> Codes { get; set; } = new List<string>();
    }
}
