namespace Battlefield.Standard.Widgets
{
    /// <summary>
    /// 曲线类型
    /// </summary>
    public enum SeriesType
    {

        /// <summary>
        /// 折线图
        /// </summary>
        Polyline,
        /// <summary>
        /// K线/蜡烛图
        /// </summary>
        CandleStick,
        /// <summary>
        /// 柱状图
        /// </summary>
        Bar
    }
}
