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
        /// 不展示图形 (the code cell's and GridCellVisual's "no visual")
        /// </summary>
        None = 4,

        /// <summary>
        /// 无图形 (the header's "no visual" before a menu choice; alias)
        /// </summary>
        Null = None,

        /// <summary>
        /// 数值 (the header menu's "show digit"; alias)
        /// </summary>
        Default = OnlyShowValue,

        /// <summary>
        /// 条形图 (the header menu's histogram; alias)
        /// </summary>
        BarChart = Histogram,

        /// <summary>
        /// 数字条形图 (the header menu's digital histogram; alias)
        /// </summary>
        GraphChart = DigitalHistogram,

        /// <summary>
        /// 柱状图 (a column bar; on the latest price drawn from the rise percentage; alias)
        /// </summary>
        Column = Histogram
    }
}
