namespace Weldalio.Widgets {
    /// <summary>
    /// 基础图形图元类型
    /// </summary>
    public enum BasicChartType {
        /// <summary>
        /// 空
        /// </summary>
        none = 0,
        /// <summary>
        /// 主图走势
        /// </summary>
        main_trend_with_danmaku = 1,
        /// <summary>
        /// 主图k线
        /// </summary>
        main_trend_candle = 2,
        /// <summary>
        /// 指标图
        /// </summary>
        index = 3,
        /// <summary>
        /// 多股
        /// </summary>
        mulit = 4,
        /// <summary>
        /// 五日图
        /// </summary>
        mulit_period = 5,
        /// <summary>
        /// 量k
        /// </summary>
        candle_volume = 6,
        /// <summary>
        /// 金额k
        /// </summary>
        candle_amount = 7,
    }
}
