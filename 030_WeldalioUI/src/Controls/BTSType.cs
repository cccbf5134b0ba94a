namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 区分大小字线中，趋势线与K线
    /// </summary>
    public enum BTSType
    {
        /// <summary>
        /// K 线
        /// </summary>
        Candle,

        /// <summary>
        /// 趋势线
        /// </summary>
        Trend
    }
}
