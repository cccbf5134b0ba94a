namespace Weldalio.Sdk
{
    /// <summary>
    /// Values are explicit and not contiguous (6, 12, 13 and others are unused), so any stored
    /// settings keyed by number must keep them stable.
    /// </summary>
    public enum ChartConfigEunm
    {
        /// <summary>
        /// 开收盘状态
        /// </summary>
        OpeningStatus = 0,

        /// <summary>
        /// 十字线
        /// </summary>
        Crosshairs = 1,

        /// <summary>
        /// 最新标记价线
        /// </summary>
        LatestMarkedPrice = 2,

        /// <summary>
        /// 收盘价
        /// </summary>
        CloseingPrice = 3,

        /// <summary>
        /// 涨停线
        /// </summary>
        PriceRiseLimit = 4,

        /// <summary>
        /// 跌停线
        /// </summary>
        PriceDropLimit = 5,

        /// <summary>
        /// 浪高线
        /// </summary>
        WaveHighLow = 7,

        /// <summary>
        /// 集合竞价倒计时状态
        /// </summary>
        CountDownStatus = 8,

        /// <summary>
        /// 均价线
        /// </summary>
        TrendAverageStatus = 9,

        /// <summary>
        /// k线间距
        /// </summary>
        KLineGap = 11,

        /// <summary>
        /// k线类型
        /// </summary>
        KLineType = 14,

        /// <summary>
        /// 分时图
        /// </summary>
        TrendLine = 15,

        /// <summary>
        /// 持仓线
        /// </summary>
        CostLine = 17,

        /// <summary>
        /// 涨跌颜色
        /// </summary>
        RiseAndFallMode = 19,

        /// <summary>
        /// Entries from here on have no description; their meaning rests on the names only.
        /// </summary>
        PriceLimitCoordinates = 20,

        CallAuction = 21,

        CoordinateSwitch = 22,

        CoordinateFlipStatus = 23,

        VerticalAxisCoordinates = 24,

        HorizontalAxisCoordinates = 25,

        KLineParameter = 26,

        ShowWarningLine = 27,

        MultiTrendMemory = 29,

        KLineZoomIndexMemory = 30,

        KLineTypeDefault = 31,

        TradeSetting = 32,

        KLineAxisOverTurn = 33,

        KLineDeputyAxisOverTurn = 34,

        TrendAxisType = 35,

        KLineSeparatorVisible = 36,

        KLineHorSplitter = 37,

        MouseLeftControlCrosshairsShowOrHide = 38,

        KLineAxisPosition = 39,

        KLineLeftAxisShow = 40,

        KLineRightAxisShow = 41,

        StopProfit = 42,

        StopLoss = 43,

        KLineWaterMarkVisible = 44,

        CrossperiodDrawlineEnable = 45,  //跨周期画线

        /// <summary>
        /// Out of order on purpose of value: it takes the free slot 10, not the next number.
        /// </summary>
        CrossFloat = 10,

        FloatType = 46,

        FloatBrush = 47,

        FloatWidth = 48,

        FloatOpacoty = 49,

        // The names 016's float settings panel raises for the four members above.
        CrossFloatStyle = FloatType,

        CrossFloatFontColor = FloatBrush,

        CrossFloatWidth = FloatWidth,

        CrossFloatOpacity = FloatOpacoty,

        KLineMode = 50,

        /// <summary>
        /// 换月标记显示或折叠，0：折叠，1：显示
        /// </summary>
        SwapMonthMark = 51,

        /// <summary>
        /// 趋势图上是否显示买卖标记
        /// </summary>
        TrendBSMark = 52,

        /// <summary>
        /// K线图上是否显示买卖标记
        /// </summary>
        CandleBSMark = 53,
        //是否默认打开直播画线
        OpenCommunityByDrawline = 54,
        //买涨挂单线
        BuyLongPendingOrderLine = 55,
        //买跌挂单线
       SellShortPendingOrderLine = 56,
        //平仓挂单线
        CloseOutPendingOrderLine = 57,
        //买涨条件线
        BuyLongConditionLine = 58,
        //买跌条件线
        SellShortConditionLine = 59,
        //平仓条件线
        CloseOutConditionLine = 60,
        //反向条件线
        ReverseConditionLine = 61,
        //委买委卖下单线
        OrderPriceLine = 62,
        //最新价标签
        LatestPriceLabel = 63,
        //委买委卖标签
        BuySellPriceLabel = 64,
        // 分时最新价闪烁
        TrendLatestPriceFlashing = 65,

        //分时最新价横线
        TrendLatestPriceLine = 66,

        // 分时成交点标注: the trend buy/sell marks' switch (063's menu item).
        UpdateTrendBSMarkSwitch = 67,
        // 日K成交点标注: 063's candle buy/sell mark menu item names the CandleBSMark setting's change so.
        UpdateCandleBSMarkSwitch = CandleBSMark,
        // 016's chart settings panel (ChartSettingControl) names the settings above in its own forms: the
        // control's Tag is read by its init under one name and by its change handler under another, and
        // Dispose drops the constructor's subscriptions under a third (aliases).
        CrosshairsStatus = Crosshairs, SightLinePen = Crosshairs,
        LatestMarkedPriceStatus = LatestMarkedPrice, CommonSetting_LatestMarkedPrice = LatestMarkedPrice, SwitchPointPen = LatestMarkedPrice,
        CloseingPriceStatus = CloseingPrice, ClosingPen = CloseingPrice,
        PriceRiseLimitStatus = PriceRiseLimit, StopPen = PriceRiseLimit,
        PriceDropLimitStatus = PriceDropLimit, DropLimitPen = PriceDropLimit,
        IsShowWareHighAndLow = WaveHighLow, WavesValuePercent = WaveHighLow,
        CountDown = CountDownStatus, CommonSetting_CountDown = CountDownStatus, DayCycleCountDown = CountDownStatus, CountdownPen = CountDownStatus,
        TimeAverage = TrendAverageStatus, TimeAverageStatus = TrendAverageStatus, TodayLine = TrendAverageStatus,
        CrossFloatStatus = CrossFloat, KLineSetting_CrossFloat = CrossFloat,
        KLineGapStatus = KLineGap, CommonSetting_KLineGap = KLineGap,
        INDEX_KLINE = KLineType,
        TrendLineStatus = TrendLine, TrendLinePen = TrendLine,
        CostLineStatus = CostLine, CostPen = CostLine,
        KLineSetting_RiseAndFallMode = RiseAndFallMode,
        CommonSetting_CallAuction = CallAuction,
        KLineSetting = CoordinateSwitch, KLineSetting_CoordinateSwitch = CoordinateSwitch,
        CoordinateFlip = CoordinateFlipStatus, UpDownToTurn = CoordinateFlipStatus,
        KLineVerticalAxisCoordinates = VerticalAxisCoordinates, KLineSeting_VerticalAxisCoordinates = VerticalAxisCoordinates, VEunmDirectionPen = VerticalAxisCoordinates,
        KLineHorizontalAxisCoordinates = HorizontalAxisCoordinates, KLineSeting_HorizontalAxisCoordinates = HorizontalAxisCoordinates, HLineDirectionPen = HorizontalAxisCoordinates,
        KLine = KLineParameter, KLineBaseLine = KLineParameter, KLineRemoveLines = KLineParameter, ChartSetting_KLineOtherSetting = KLineParameter,
        AmericanLineAutoLineWidth = KLineParameter, ZoomImitationQuote = KLineParameter, KTypeElementPen = KLineParameter,
        WarningWaveBorderWidth = ShowWarningLine,
        MultipleTrendMemory = MultiTrendMemory,
        TrendAxisMode = TrendAxisType,
        KLinePositionSetting = KLineAxisPosition, KLineSetting_Position = KLineAxisPosition,
        KLineLeftAxisSetting = KLineLeftAxisShow, CommonSetting_LeftAxisShowSetting = KLineLeftAxisShow,
        KLineRightAxixSetting = KLineRightAxisShow, CommonSetting_RightAxisShowSetting = KLineRightAxisShow,
        StopProfitLine = StopProfit, StopProfitStatus = StopProfit, StopProfinPen = StopProfit,
        StopLossLine = StopLoss, StopLossStatus = StopLoss, StopLossPen = StopLoss,
        KLineWaterMarkSetting = KLineWaterMarkVisible,
        CrossPeriodLevelSelect = CrossperiodDrawlineEnable,
        ChartMode_KLineMode = KLineMode,
        IsSwapMonthMark = SwapMonthMark,
        TrendBS = TrendBSMark, IsTrendBSMarkEnabled = TrendBSMark,
        CandleBS = CandleBSMark, IsCandleBSMarkEnabled = CandleBSMark,
        OpenCommunityWhenEnterDrawline = OpenCommunityByDrawline,
        HanfingSingleLine = BuyLongPendingOrderLine, HanfingSingleLineStatus = BuyLongPendingOrderLine, HanfingLine = BuyLongPendingOrderLine, CloseoutPen = BuyLongPendingOrderLine,
        HanfingSingleLineSellShort = SellShortPendingOrderLine, HanfingSellShortLine = SellShortPendingOrderLine, CloseoutPen_SellShort = SellShortPendingOrderLine,
        HanfingSingleLineCloseOut = CloseOutPendingOrderLine, HanfingCloseOutLine = CloseOutPendingOrderLine, CloseoutPen_CloseOut = CloseOutPendingOrderLine,
        ConditionSheet = BuyLongConditionLine, ConditionSheetStatus = BuyLongConditionLine, ConditionSheetLine = BuyLongConditionLine, Filter = BuyLongConditionLine,
        ConditionSheetSellShort = SellShortConditionLine, ConditionSheetSellShortStatus = SellShortConditionLine, ConditionSheetSellShortLine = SellShortConditionLine, ConditionSheet_SellShort = SellShortConditionLine, ResistanceSupport = SellShortConditionLine,
        ConditionSheetCloseOut = CloseOutConditionLine, ConditionSheetCloseOutStatus = CloseOutConditionLine, ConditionSheetCloseOutLine = CloseOutConditionLine, ConditionSheet_CloseOut = CloseOutConditionLine, BasePoint = CloseOutConditionLine,
        ConditionSheetReverse = ReverseConditionLine, ConditionSheetReverseStatus = ReverseConditionLine, ConditionSheetReverseLine = ReverseConditionLine, ConditionSheet_Reverse = ReverseConditionLine, PowerLine = ReverseConditionLine,
        OrderPrice = OrderPriceLine, OrderPriceLineStatus = OrderPriceLine, OrderPricePen = OrderPriceLine,
        LatestPriceLabelSetting = LatestPriceLabel, LatestPriceLabelSet = LatestPriceLabel, KLatestPriceLabelSetting = LatestPriceLabel, CommonSetting_LatestPriceLabelSetting = LatestPriceLabel, CurrentTitlePen = LatestPriceLabel,
        BuySellLabel = BuySellPriceLabel, BuySellLabelSet = BuySellPriceLabel, BuySellLabelSetting = BuySellPriceLabel, KBuySellPriceLabelSetting = BuySellPriceLabel, CommonSetting_BuySellLabelSetting = BuySellPriceLabel, BuySellLabelCheckedChanged = BuySellPriceLabel, BuySellTitlePen = BuySellPriceLabel,
        TrendPriceLabelFlashingStatus = TrendLatestPriceFlashing, IsTrendLatestPriceFlashingEnabled = TrendLatestPriceFlashing,
        TrendPriceLineLabel = TrendLatestPriceLine, TrendLatestPriceLineSetting = TrendLatestPriceLine, TrendLatestPriceLinePen = TrendLatestPriceLine,
        IsShowIndicatorPanel = IndicatorPanel,
        // The panel's own events and switches that no setting above holds, below 100.
        TradeLoginStatus = 68, RealtimeTransStatusSetting = TradeLoginStatus,
        ResetDefaultConfig = 69,
        RefreshPeriodCross = 70,
        KLineModuleVisibleChanged = 71,
        ChartAutoLayout = 72,
        AnimateEffect = 73,
        IndicatorToolTipStatus = 74,
        L2InValidMark = 75,
        L2WhiteList = 76,
        CommonSetting_RiseAndFallShowApply = 77,
        CommonSetting_YAxisIsVisible = 78,
        // The second part of a K-line source combo box's Tag (line type, area, baseline, line chart), which its init reads
        // as WarehouseKLineTypeParamList's source settings.
        LinearLine = 79,
        AreaLine = 80,
        BaseLine = 81,
        LineChart = 82,
        // 016's account-analysis window names the same change so when a withdrawal turns the account's candle marks off.
        OtherMarkInfoVisibleChange = CandleBSMark,

        /// <summary>
        /// Values 100 and 101 sit apart from the sequential chart settings; new chart items should
        /// take numbers below them.
        /// </summary>
        Defalut = 100,

        /// <summary>
        /// 指标面板的配置
        /// </summary>
        IndicatorPanel = 101
    }
}
