namespace Weldalio.Sdk.LineUp
{
    /// <summary>
    /// 展示数据方式
    /// </summary>
    public enum VisualMenuType
    {
        /// <summary>
        /// 文本展示数据
        /// </summary>
        OnlyShowValue = 0,

        /// <summary>
        /// 柱状图展示数据
        /// </summary>
        Histogram = 1,

        /// <summary>
        /// 热力图展示数据
        /// </summary>
        HeatMap = 2,

        /// <summary>
        /// 右上角数字柱状图展示数据
        /// </summary>
        DigitalHistogram = 3,

        /// <summary>
        /// 不展示图形 (the code cell's and GridCellVisual's "no visual"; next free number)
        /// </summary>
        None = 4
    }
}
