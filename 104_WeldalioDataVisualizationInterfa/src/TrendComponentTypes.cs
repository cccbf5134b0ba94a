namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The parts a quotation sub-page asks of its intraday (trend) chart, combined as a set by the
    /// pages that override QuotationSubPage.TrendComponentTypes.
    /// </summary>
    public enum TrendComponentTypes
    {
        None,
        Title,
        LeftButton,
        RightButton,
        Indicater,
        DrawLine,
        KLine,
        Quotation,
        Time,
        Table,
        TimeShare,
        Histogram,
        EightPrice,
        HasAveragePrice,
        HasTransactionVolume,
        VarietyWithoutLine,
        CommoditySpot,
        Volumn,
        Ratio,
        Expand,
        Turnover,
        CandleTrend,
        TimeTrend,
        MinuteVolumeTrend,
        DepthTrend,
        TimeChart,
        PriceChart,
        VolumeChart,
        MA,
        BOLL,
        WeldalioTrend_Normal,
        WeldalioTrend_LEVEL2_KeZhuan,
    }

    /// <summary>
    /// The context menu items of a sub-page's intraday chart.
    /// </summary>
    public enum TrendMenuItemsTypes
    {
        None,
        Nothing,
        Full,
        FullScreen,
        SingleCode,
        TrendChartDefault,
        Export,
        NewHands,
        VolumeStatistics,
        CommoditySpot,
        BasicRadio,
        SeparationLine,
        M1,
        M2,
        M3,
        MCJ,
        MEb,
        MSignature,
        WeldalioTrendMenuItems_Level2,
        呼吸光圈,
        旋转放大,
        时间图钉,
    }

    /// <summary>
    /// The tool bar of a sub-page's intraday chart.
    /// </summary>
    public enum TrendMenuToolTypes
    {
        None,
        Normal,
        NoFender,
        Periods,
        Plot,
        Style,
        AutoRefresh,
        FiveDayPriceLine,
        CheckBoxTool,
        Music,
        Pen,
        Erase,
        AddCandleIndicator,
        AddTrendIndicator,
        WeldalioTrendMenuTool_Level2,
        画线指标面板,
        常用工具栏,
    }
}
