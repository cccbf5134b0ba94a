using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 三级结构中的block模型
    /// </summary>
    public class IndustryBlock
    {
        /// <summary>
        /// block对应的id
        /// </summary>
        [JsonPropertyName("block_id")]
        public string BlockId { get; set; }

        /// <summary>
        /// blocks对应的名称
        /// </summary>
        [JsonPropertyName("name")]
        public string Name { get; set; }


        /// <summary>
        /// 右侧展示的值（暂未限制数量）p0:涨幅均值 p1：单只票涨幅最大值 p2：单只票涨幅最小值
        /// </summary>
        [JsonPropertyName("value")]
        public List<double?> Value { get; set; } = new();


        /// <summary>
        /// 第二级行业结构
        /// </summary>
        [JsonPropertyName("sub_industry")]
        public List<SubIndustry> SubIndustry { get; set; } = new();
    }
}
