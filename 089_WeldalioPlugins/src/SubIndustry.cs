using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 三级结构中的子行业（第二级）
    /// </summary>
    public  class SubIndustry
    {
        /// <summary>
        /// 子行业的code，和上一层的subtitle_تےested[].code同一个东西
        /// </summary>
        [JsonPropertyName("code")]
        public string Code { get; set; }

        /// <summary>
        /// 子行业的中文名称
        /// <remarks>和第一层subtitle中的chinese_name同一个东西只是第一层这个地方没有create_time和update_time</remarks>
        /// </summary>
        [JsonPropertyName("name")]
        public string Name { get; set; }

        /// <summary>
        /// 右侧展示的值（暂未限制数量）p0:涨幅均值 p1：单只票涨幅最大值 p2：单只票涨幅最小值
        /// </summary>
        [JsonPropertyName("value")]
        public List<double?> Value { get; set; } = new();


        /// <summary>
        /// 第三级结构表达具体的股票
        /// </summary>
        [JsonPropertyName("sub_stock")]
        public List<Stock> SubStock { get; set; } = new();
    }
}
