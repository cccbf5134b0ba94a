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

        // 分时成交点标注: the trend buy/sell marks' switch (063's menu item); next free below 100.
        UpdateTrendBSMarkSwitch = 67,
        // 日K成交点标注: 063's candle buy/sell mark menu item names the CandleBSMark setting's change so.
        UpdateCandleBSMarkSwitch = CandleBSMark,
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
