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
        /// <summary>
        /// The chart groups' and linkage managers' finer kinds, named by their callers, in the
        /// order the files name them.
        /// </summary>
        NoDIYAreaInDIYPage,
        NoDIYAreaInMultiStock,
        DIYGroup,
        IndexChart,
        IndexDataThemeChart,
        DayPeriod,
        MinutePeriod,
        Diy,
        Unknown,
        TradingRoom,
        Common,
        MiniSimple,
        DIY,
        Candle,
        WidgetChart,
        ElementaryCombination,
        WindowLogicGroup,
        QuotationPage,
        DiyPage,
        IndexLayout,
        MinuteLayout,
        CandleChartGroup,
        // 108's NewChart modules (the after-hours, super-trade and US pre/post-market groups) set this.
        台基,
    }
}
