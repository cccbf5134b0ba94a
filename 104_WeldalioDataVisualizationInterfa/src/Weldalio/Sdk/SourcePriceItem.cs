using Weldalio.DataVisualization.Interface;
using Weldalio.UI;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 数据源价格  因为菜单项中没有附加信息，故通过实体类进行价格转换使用
    /// </summary>
    public class SourcePriceItem {
        /// <summary>
        /// 显示的价格
        /// </summary>
        public string DisplayText { get; set; }
        /// <summary>
        /// 对应K线价格类型
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 对应K线价格类型信息
        /// </summary>
        public string SourcePriceValue { get; set; }
    }
}
