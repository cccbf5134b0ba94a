/*
 * Leaf level of the industry tree: a security's code and name, plus a list of nullable doubles
 * whose positions carry the meanings listed on Value.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 股票模型
    /// </summary>
    public class Stock
    {
        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        /// <summary>
        /// 右侧展示的值（暂未限制数量）
        /// p0:是否流通（1:流通，0:不流通）
        /// p1:近三月卖三均价
        /// p2:近3月卖一均价
        /// p3:近3月买一均价
        /// p4:近3月买三均价
        /// </summary>
        [JsonPropertyName("value")]
        public List<double?> Value { get; set; } = new();
    }
}
