namespace Weldalio.UI.Controls
{
    /// <summary>    
    /// 列选项卡类型
    /// </summary>
    public enum WeldalioTabItemStyles
    {
        /// <summary>
        /// 无
        /// </summary>
        None,

        /// <summary>
        /// 交易元素风格
        /// </summary>
        LineTopTabItem,

        /// <summary>
        /// 左侧选项卡（BlockStockRestore's tabs）
        /// </summary>
        Left,

        /// <summary>
        /// 首页风格选项卡（the stock warn window's condition tabs）
        /// </summary>
        StockHomeTab,

        /// <summary>
        /// 063's indicator lists' name for the line-top style
        /// </summary>
        LineTop = LineTopTabItem,

        /// <summary>
        /// 表头下划线选项卡（063's my-creation tabs）
        /// </summary>
        HeaderUnderline = 4,

        /// <summary>
        /// 063's delegate settings tabs' name for the line-top style
        /// </summary>
        Line = LineTopTabItem
    }
}
