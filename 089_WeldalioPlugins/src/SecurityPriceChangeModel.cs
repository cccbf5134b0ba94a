namespace Weldalio.Plugins
{
    /// <summary>
    /// One row of the screenshot header's index strip. All values are preformatted display text;
    /// the two key properties name theme resources looked up at draw time.
    /// </summary>
    public class SecurityPriceChangeModel
    {
        /// <summary>
        /// 代码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 当前价格
        /// </summary>
        public string Price { get; set; }

        /// <summary>
        /// 价格是上升还是下降套图标
        /// </summary>
        public string PriceChangedIconKey { get; set; }

        /// <summary>
        /// 价格是上升还是下降套颜色
        /// </summary>
        public string PriceChangedColorKey { get; set; }

        /// <summary>
        /// 涨跌幅
        /// </summary>
        public string PriceChangePercentage { get; set; }

        /// <summary>
        /// 涨跌额
        /// </summary>
        public string PriceChangeVal { get; set; }
    }
}
