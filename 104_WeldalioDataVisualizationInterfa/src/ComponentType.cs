namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// 图表组件类型
    /// </summary>
    public enum ComponentType
    {
        /// <summary>
        /// Numbers follow declaration order, so new members go at the end to keep the existing
        /// values stable.
        /// </summary>
        AuctionControl,
        BussinessLine,
        ChipsDistribution,
        DrawLineTool,
        FloatWindow,
        DrawLineEditor,
        DrawLineDisplay,
        PositionLine,
        TradeConditionLine,
        HistoryTrend,
        IndicatorManagement,
        IndicatorSetting,
        LimitUpAndDown,
        OverIndicatorManage,
        OverIndicatorTitle,
        Overlapping,
        OverlapTile,
        CoordinateManager,
        ChangeAxisY,
        ShowCap,
        LastPriceTag,
        KAverigeShowOrHide,
        KAverageLineSetting,
        AllowFloatWinDrag,
        ChuFuQuan,
        IntervalStatistics,
        KLineType,
        RiseType,
        SimpleF10,
        BTSpoints,
        TradeCondition,
        LimitUpAnalysisNotice,
        CandleBottomLine,
        TrendInfoMine,
        CandleInfoMine,
        KLineChange,
        NewStockIssuePrice,
        TrendBigTrade,
        Danmaku,
        Chips,
        GarviTiaCourier,
        ValuationLine,
        UnderlyingStockLine,
        CandleReport,
        DataExport,
        CandlePriceLimits,
        TimeAreaShadow,
        IndicatorTitle,
        TrendPlayback,
        HistoryTrendBTSpoints,
        MeasureDistanceLine,
        TrendPriceCage,
        TrendAiTopBottom,
        QuickTradeFeature,
        ChartNotify,
        CommonShowMask,
        TrendDelegate,
        TrendOrderLine,
        TrendOrderLineBidMenuItem,
        TrendOrderLineAskMenuItem,
        // Named by 063's chart components and held by no file: the next free values.
        ShowVolumeChart,
        ShowOrHideAverageLine,
        NEW_STOCK_ISSUE_PRICE,
        ShowChuQuan,
        DragFloatWinMenu,
        ExternalSource,
        LimitUpAxisMenuItem,
        LocateCandleTimeShadow,
        OverIndicatorMenuItem,
        PreCloseTag,
        QuamevikPositionLine,
        QuickTrade,
        RiseTypeMenu,
        TrendBuySellMarkFunction,
        ChartUnsupportedReplayPeriodWaterMark,
        ChartUnsupportedReplaySecurityWaterMark,
        OverIndicatorComponent,
        DiyArbitrageContractCalculateProgress,
        // 002's chart groups and main chart page name these: the next free values (README, issue 26 wave 14).
        DrawLine,
        DrawLineCursor,
        IntervalStatistic,
        K_Averige,
        RangeSelect,
        StockChipDistributionChart,
        TotalAmountRepeated,
        TrendLine,
        ValueHelpBuyAndSell,
        // 063's bid and ask order-line menu items of the trend chart (BiddingPriceMenuItem.cs): the next free values.
        TrendBidOrderLineMenuItem,
        TrendAskOrderLineMenuItem,
        // 063's replay water mark (the replay mode's picture): the next free value.
        ChartReplayingWaterMark,
        // 063's delegate (order distribution) menu item names its component so: the next free value.
        PriceAndVolume,
        // 063's LimitUpDownAndNoticeManagement (the limit-up analysis and important-notice tags) names it so (README, issue 26 wave 15).
        LimitUpDownAndImportant = LimitUpAnalysisNotice,
        // 063's K-line type menu item names its component so (README, issue 26 wave 15).
        KLineTypeMenuItem = KLineType,
        // 063's overlaid-indicator title manager names its component so (README, issue 26 wave 15).
        OverIndicatorTitleManager = OverIndicatorTitle,
        // 063's trend playback component names its component so.
        TrendLiveDataPlayback = TrendPlayback,
        // 092's FuncComponentConfigManager names the trade-points component (BTSpoints, which the trade-mark menu item shows) so.
        TradeMark = BTSpoints,
        // 063's trade price cage menu item names its component so.
        TradePriceCage = TrendPriceCage,
        // 063's CandleBottomLine names itself so.
        CBL = CandleBottomLine,
        // 063's DelegateDetail (the trend chart's order distribution) names itself so.
        Delegate = TrendDelegate,
        // 063's BussinessLineControler (the condition lines of the chart) names itself so.
        BusinessLine = BussinessLine,
    }
}
