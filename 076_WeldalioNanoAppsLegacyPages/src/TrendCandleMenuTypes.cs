namespace Weldalio.NanoApps.LegacyPages
{
    #region MyRegion

    /// <summary>
    /// 该枚举, 则是对底部菜单栏样式类的补充, 也是按筛选模式下的Combobox种类顺序来的
    /// </summary>
    public enum CandleMenuItemsTypes
    {
        SHSZ = 0,
        Fund = 1,
        INDEX = 2,
        Default = 3,
        HUK = 4,
        Block = 5,
        Bonds = 6,
        NewQuotationOrMarketDefault = 7,
        OtcFund = 8,
        SHSZ_B2B = 9,
        Fund_B2B = 10,
        Bonds_B2B = 11,
        HongKong_B2B = 12,
        NewThreeBoard_B2B = 13,
        REITs_B2B = 14,
        SHSZ_B2B_JalbeRio = 15,
        Fund_B2B_JalbeRio = 16,
        Bonds_B2B_JalbeRio = 17,
        NewThreeBoard_B2B_JalbeRio = 18,
        REITs_B2B_JalbeRio = 19,
        /// <summary>
        /// The chart parts and menus the quotation sub-pages combine with |: one bit each above the
        /// market kinds, in the order the pages first name them; None and Nothing are the empty set.
        /// </summary>
        SingleCode = 1 << 5,
        Things = 1 << 6,
        Style = 1 << 7,
        MainWindowDefault = 1 << 8,
        Export = 1 << 9,
        CandleRadio = 1 << 10,
        CandleKType = 1 << 11,
        DrawTools = 1 << 12,
        CommoditySpot = 1 << 13,
        NewHands = 1 << 14,
        DrawLine = 1 << 15,
        WeldalioCandleMenuItems_Level2 = 1 << 16,
        Full = 1 << 17,
        Huoli = 1 << 18,
        Yijiu = 1 << 19,
        Weizheng = 1 << 20,
        TMLHeader = 1 << 21,
        None = 0,
        Nothing = None,
    }
    /// <summary>
    /// 该枚举, 则是对底部菜单栏样式类的补充, 也是按 k线Graphics中Constant类, Component类中构造函数中的枚举顺序来的
    /// </summary>
    public enum CandleComponentTypes
    {
        SHSZ = 0,
        Fund = 1,
        INDEX = 2,
        IndexFutureAndGoldSpot = 3,
        hongkong = 4,
        globalAndFuturesIndex = 5,
        usa = 6,
        Block = 7,
        uk = 8,
        YesterdayUpperBlock = 9,
        Exchange = 10,
        Bonds = 11,
        NewThreeBoard = 12,
        NewQuotationOrMarketDefault = 13,
        REITs = 14,
        OtcFund = 15,
        SHSZ_B2B = 16,
        Fund_B2B = 17,
        Bonds_B2B = 18,
        HongKong_B2B = 19,
        NewThreeBoard_B2B = 20,
        REITs_B2B = 21,
        SHSZ_B2B_JalbeRio = 22,
        Fund_B2B_JalbeRio = 23,
        Bonds_B2B_JalbeRio = 24,
        HongKong_B2B_JalbeRio = 25,
        NewThreeBoard_B2B_JalbeRio = 26,
        REITs_B2B_JalbeRio = 27,
        /// <summary>
        /// The chart parts and menus the quotation sub-pages combine with |: one bit each above the
        /// market kinds, in the order the pages first name them; None and Nothing are the empty set.
        /// </summary>
        Normal = 1 << 5,
        Title = 1 << 6,
        RightButton = 1 << 7,
        Candle = 1 << 8,
        Histogram = 1 << 9,
        EightPrice = 1 << 10,
        Day = 1 << 11,
        Table = 1 << 12,
        WeldalioCandle_Normal = 1 << 13,
        Tech = 1 << 14,
        Trend = 1 << 15,
        PriceChart = 1 << 16,
        VolumeChart = 1 << 17,
        Academy = 1 << 18,
        VarietyWithoutLine = 1 << 19,
        CommoditySpot = 1 << 20,
        HasVolume = 1 << 21,
        HasPeriods = 1 << 22,
        WeldalioCandle_LEVEL2_KeZhuan = 1 << 23,
        NoHeader = 1 << 24,
        MA = 1 << 25,
        VOL = 1 << 26,
        FutureOptionIndicator = 1 << 27,
        DrawLine = 1 << 28,
        Signature = 1 << 29,
        LeftButton = 1 << 30,
        None = 0,
    }

    /// <summary>
    /// 该枚举, 则是对底部菜单栏样式类的补充, 也是按筛选模式下的Combobox种类顺序来的
    /// </summary>
    public enum TrendMenuItemsTypes
    {
        SHSZ = 0,
        Fund = 1,
        INDEX = 2,
        Default = 3,
        HUK = 4,
        Bonds = 5,
        NewThreeBoard = 6,
        NewQuotationOrMarketDefault = 7,
        REITs_B2B = 8,
        SHSZ_B2B = 9,
        Fund_B2B = 10,
        Bonds_B2B = 11,
        NewThreeBoard_B2B = 12,
        HongKong_B2B = 13,
        SHSZ_B2B_JalbeRio = 14,
        Fund_B2B_JalbeRio = 15,
        Bonds_B2B_JalbeRio = 16,
        /// <summary>
        /// The chart parts and menus the quotation sub-pages combine with |: one bit each above the
        /// market kinds, in the order the pages first name them; None and Nothing are the empty set.
        /// </summary>
        SingleCode = 1 << 5,
        TrendChartDefault = 1 << 6,
        Export = 1 << 7,
        BasicRadio = 1 << 8,
        SeparationLine = 1 << 9,
        FullScreen = 1 << 10,
        CommoditySpot = 1 << 11,
        NewHands = 1 << 12,
        VolumeStatistics = 1 << 13,
        WeldalioTrendMenuItems_Level2 = 1 << 14,
        呼吸光圈 = 1 << 15,
        旋转放大 = 1 << 16,
        时间图钉 = 1 << 17,
        SuperTrader = 1 << 18,
        Full = 1 << 19,
        M3 = 1 << 20,
        MCJ = 1 << 21,
        M1 = 1 << 22,
        M2 = 1 << 23,
        MSignature = 1 << 24,
        MEb = 1 << 25,
        None = 0,
        Nothing = None,
    }
    /// <summary>
    /// 该枚举, 则是对底部菜单栏样式类的补充, 也是按 k线Graphics中Constant类, Component类中构造函数中的枚举顺序来的
    /// </summary>
    public enum TrendComponentTypes : long
    {
        SHSZ = 0,
        Fund = 1,
        INDEX = 2,
        IndexFutureAndGoldSpot = 3,
        hongkongAndglobal = 4,
        usa = 5,
        Block = 6,
        uk = 7,
        YesterdayUpperBlock = 8,
        Exchange = 9,
        Bonds = 10,
        NewThreeBoard = 11,
        NewQuotationOrMarketDefault = 12,
        FuturesIndex = 13,
        REITs = 14,
        SHSZ_B2B = 15,
        Fund_B2B = 16,
        INDEX_B2B = 17,
        Bonds_B2B = 18,
        NewThreeBoard_B2B = 19,
        REITs_B2B = 20,
        HongKong_B2B = 21,
        SHSZ_B2B_JalbeRio = 22,
        Fund_B2B_JalbeRio = 23,
        Bonds_B2B_JalbeRio = 24,
        REITs_B2B_JalbeRio = 25,
        /// <summary>
        /// The chart parts and menus the quotation sub-pages combine with |: one bit each above the
        /// market kinds, in the order the pages first name them; None and Nothing are the empty set.
        /// </summary>
        Quotation = 1L << 5,
        Title = 1L << 6,
        Indicater = 1L << 7,
        LeftButton = 1L << 8,
        TimeShare = 1L << 9,
        Histogram = 1L << 10,
        EightPrice = 1L << 11,
        Time = 1L << 12,
        Table = 1L << 13,
        WeldalioTrend_Normal = 1L << 14,
        KLine = 1L << 15,
        TimeChart = 1L << 16,
        PriceChart = 1L << 17,
        VolumeChart = 1L << 18,
        CommoditySpot = 1L << 19,
        VarietyWithoutLine = 1L << 20,
        HasAveragePrice = 1L << 21,
        HasTransactionVolume = 1L << 22,
        WeldalioTrend_LEVEL2_KeZhuan = 1L << 23,
        CandleTrend = 1L << 24,
        TimeTrend = 1L << 25,
        MinuteVolumeTrend = 1L << 26,
        DepthTrend = 1L << 27,
        MA = 1L << 28,
        BOLL = 1L << 29,
        Volumn = 1L << 30,
        Ratio = 1L << 31,
        Expand = 1L << 32,
        Turnover = 1L << 33,
        DrawLine = 1L << 34,
        RightButton = 1L << 35,
        None = 0,
    }

    /// <summary>
    /// 多股同列, 按K线分时状态下的图表样式命令工具栏传参类
    /// </summary>
    public enum CandleMenuToolTypes
    {
        SHSZ = 0,
        Fund = 1,
        INDEX = 2,
        Default = 3,
        Block = 4,
        Bonds = 5,
        OtcFund = 6,
        /// <summary>
        /// The chart parts and menus the quotation sub-pages combine with |: one bit each above the
        /// market kinds, in the order the pages first name them; None and Nothing are the empty set.
        /// </summary>
        Normal = 1 << 3,
        Plot = 1 << 4,
        Style = 1 << 5,
        Periods = 1 << 6,
        MA = 1 << 7,
        BOLL = 1 << 8,
        DrawTool = 1 << 9,
        CheckBoxTool = 1 << 10,
        AutoRefresh = 1 << 11,
        WeldalioCandleMenuTool_Level2 = 1 << 12,
        None = 0,
        Nothing = None,
    }
    /// <summary>
    /// 多股同列, 按分时状态下的图表样式命令工具栏传参类
    /// </summary>
    public enum TrendMenuToolTypes
    {
        SHSZ = 0,
        SHSZL2 = 1,
        Fund = 2,
        INDEX = 3,
        Default = 4,
        Block = 5,
        Bonds = 6,
        NewThreeBoard = 7,
        SHSZ_B2B = 8,
        /// <summary>
        /// The chart parts and menus the quotation sub-pages combine with |: one bit each above the
        /// market kinds, in the order the pages first name them; None and Nothing are the empty set.
        /// </summary>
        Normal = 1 << 4,
        Plot = 1 << 5,
        Style = 1 << 6,
        Periods = 1 << 7,
        CheckBoxTool = 1 << 8,
        Music = 1 << 9,
        FiveDayPriceLine = 1 << 10,
        AutoRefresh = 1 << 11,
        WeldalioTrendMenuTool_Level2 = 1 << 12,
        NoFender = 1 << 13,
        AddCandleIndicator = 1 << 14,
        AddTrendIndicator = 1 << 15,
        画线指标面板 = 1 << 16,
        常用工具栏 = 1 << 17,
        Pen = 1 << 18,
        Erase = 1 << 19,
        None = 0,
    }
    #endregion
}
