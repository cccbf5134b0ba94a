namespace Weldalio.Widgets
{
    using System.Collections.Generic;

    /// <summary>
    /// 扩展信息
    /// </summary>
    public class expand_info
    {
        /// <summary>
        /// 是否涨停
        /// </summary>
        public bool is_upper_limit;

        /// <summary>
        /// 是否跌停
        /// </summary>
        public bool is_lower_limit;

        /// <summary>
        /// 是否卖出
        /// </summary>
        public bool is_sell;

        /// <summary>
        /// 金额与分类的对应列表
        /// </summary>
        public List<KeyValuePair<double, int>> list_moneys_to_class = new List<KeyValuePair<double, int>>();
    }
}
