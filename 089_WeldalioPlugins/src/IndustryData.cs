/*
 * Top level of the reply payload: indicator names plus a list of IndustryBlock entries, each
 * nesting SubIndustry and then Stock lists.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Plugins
{
    public class IndustryData
    {

        /// <summary>
        /// 指标名称
        /// </summary>
        [JsonPropertyName("indicators")]
        public List<string> Indicators { get; set; } = new();

        /// <summary>
        /// 一级结构
        /// </summary>
        [JsonPropertyName("data")]
        public List<IndustryBlock> Data { get; set; } = new();
    }
}
