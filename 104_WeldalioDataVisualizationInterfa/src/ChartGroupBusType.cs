namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// 业务大类型
    /// </summary>
    public enum ChartGroupBusType
    {
        /// <summary>
        /// 行情应用切换总类型
        /// </summary>
        QuotationChartGroup,
        /// <summary>
        /// 自定义页面切换总类型
        /// </summary>
        DiyPageGroup,
    }
}
