namespace Weldalio.UI.Attach
{
    /// <summary>
    /// 按钮大小模式
    /// </summary>
    public enum WidgetSize
    {
        /// <summary>
        /// 小模式
        /// </summary>
        Small,

        /// <summary>
        /// 标准模式
        /// </summary>
        Normal,

        /// <summary>
        /// 大模式
        /// </summary>
        Large,

        /// <summary>
        /// 小模式，不带标准布局的边距
        /// </summary>
        SmallNP,

        /// <summary>
        /// 标准模式，不带标准布局的边距
        /// </summary>
        NormalNP,

        /// <summary>
        /// 大模式，不带标准布局的边距
        /// </summary>
        LargeNP,

        /// <summary>
        /// The multi-stock comparison bar's buttons (108 StockCompareBar).
        /// </summary>
        Small1,

        /// <summary>
        /// The user centre's account buttons, which fill their bar (059 UserInfoCenterPopuoControl):
        /// no standard padding, as the NP sizes.
        /// </summary>
        Full,

        /// <summary>
        /// The candle chart group's indicator buttons (002 CandleChartGroup): the small mode.
        /// </summary>
        minisize = Small
    }
}
