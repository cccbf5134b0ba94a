namespace Weldalio.DataVisualization
{
    /// <summary>
    ///     标题栏数据结构体
    /// </summary>
    public struct IndicatorTitleData
    {
        /// <summary>
        ///     价格
        /// </summary>
        public double Value1 { get; set; }

        /// <summary>
        ///     1,红 0 绿
        /// </summary>
        public double Value2 { get; set; }
    }
}
