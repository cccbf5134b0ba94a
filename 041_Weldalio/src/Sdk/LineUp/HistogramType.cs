namespace Weldalio.Sdk.LineUp
{
    /// <summary>
    /// 柱状图枚举
    /// </summary>
    public enum HistogramType
    {
        /// <summary>
        /// 右侧单向柱状图
        /// </summary>
        OneWayHistogram = 0,

        /// <summary>
        /// 双向柱状图
        /// </summary>
        TwoWayHistogram = 1,
        /// <summary>
        /// 以0为基坐标的柱状图 (GridCellVisual's plain bar from zero)
        /// </summary>
        NormalHistogram = 2
    }
}
