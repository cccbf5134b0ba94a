namespace Weldalio.Common
{
    /// <summary>
    /// K线控件类型
    /// </summary>
    public enum CandleComponentTypes
    {
        /// <summary>
        /// Implicit values count from zero, so adding members anywhere but the end shifts every
        /// later value.
        /// </summary>
        SHSZ, //日K线，普通类型

        SHSZL2, //日K线，沪深L2类型

        Fund, //日K线，基金类型

        INDEX, //日K线，指数类型

        IndexFutureAndGoldSpot, //日K线，股指期货和现货黄金类型

        /// <summary>
        /// The member is named hongkong, but the comment also covers the Hang Seng index and UK
        /// stocks, while uk has its own member.
        /// </summary>
        hongkong, //日K线，恒生指数和英股类型

        /// <summary>
        /// This one member groups the main global indices with real-time index futures.
        /// </summary>
        globalAndFuturesIndex, //日K线，全球主要指数和期指实时类型

        usa, //日K线，美股类型

        Block, //日K线，板块类型

        uk, //日K线，英股类型

        YesterdayUpperBlock, //日K线，昨日强势板块类型

        Exchange, //日K线，外汇类型

        Bonds, //日K线，债券类型

        NewThreeBoard,//日K线，新三版

        NewQuotationOrMarketDefault, //日K线，用于新行情行业的默认类型

        REITs, //日K线，REITs

        Mini, //迷你日K线

        MiniWithoutFloat, //迷你日K线，没有浮动五档

        OtcFund, //日K线，场外基金

        MiniWithMenu,//带菜单栏迷你日K线

        SHSZ_B2B, //日K线，沪深B2B

        Fund_B2B, //日K线，基金B2B

        Bonds_B2B, //日K线，债券 B2B

        /// <summary>
        /// Covers both Hong Kong and US stocks, like HongKong_B2B in the menu items.
        /// </summary>
        HongKong_B2B, //日K线,港股美股 B2B
        NewThreeBoard_B2B,//日K线，新三版 B2B

        REITs_B2B, //日K线，REITs B2B

        /// <summary>
        /// Both customised editions cover the same six markets, in matching order.
        /// </summary>
        SHSZ_B2B_JalbeRio, //日K线，沪深B2B 定制版
        Fund_B2B_JalbeRio, //日K线，基金B2B 定制版
        Bonds_B2B_JalbeRio, //日K线，债券 B2B 定制版
        HongKong_B2B_JalbeRio, //日K线,港股美股 B2B 定制版
        NewThreeBoard_B2B_JalbeRio,//日K线，新三版 B2B 定制版
        REITs_B2B_JalbeRio, //日K线，REITs B2B 定制版

        SHSZ_B2B_NorreTix, //日K线，沪深B2B 定制版
        Fund_B2B_NorreTix, //日K线，基金B2B 定制版
        Bonds_B2B_NorreTix, //日K线，债券 B2B 定制版
        HongKong_B2B_NorreTix, //日K线,港股美股 B2B 定制版
        NewThreeBoard_B2B_NorreTix,//日K线，新三版 B2B 定制版
        REITs_B2B_NorreTix //日K线，REITs B2B 定制版
    };

    /// <summary>
    /// 菜单工具条类型
    /// </summary>
    public enum CandleMenuToolTypes
    {
        SHSZ, //路径菜单工具条，沪深
        Fund, //路径菜单工具条，基金
        INDEX, //路径菜单工具条，指数

        Default, //路径菜单工具条，其它

        Block, //路径菜单工具条，板块

        Bonds, //路径菜单工具条，债券

        Mini,  //路径菜单工具条，迷你图

        /// <summary>
        /// The comment says daily candle, but this is the toolbar entry for off-exchange funds.
        /// </summary>
        OtcFund, //日K线，场外基金

    } // end enum

    /// <summary>
    /// K线图菜单项类型
    /// </summary>
    public enum CandleMenuItemsTypes
    {
        SHSZ, //菜单项，沪深

        Fund, //菜单项，基金

        INDEX, //菜单项，指数

        Default, //菜单项，其它

        HUK, //菜单项，恒生国指和英股

        Block, //菜单项，板块

        Bonds, //菜单项，债券

        /// <summary>
        /// This is the default menu for new quotation sectors, separate from Default.
        /// </summary>
        NewQuotationOrMarketDefault, //菜单项，用于新行情行业的默认菜单

        Mini,  //菜单项，迷你图

        OtcFund, //菜单项，场外基金

        SHSZ_B2B, //菜单项，沪深B2B

        Fund_B2B, //菜单项，基金B2B

        Bonds_B2B, //菜单项，债券 B2B

        HongKong_B2B, //菜单项,港股美股 B2B
        NewThreeBoard_B2B,//菜单项，新三版 B2B

        REITs_B2B, //菜单项，REITs B2B

        /// <summary>
        /// Unlike the candle types, neither customised edition has a Hong Kong member here.
        /// </summary>
        SHSZ_B2B_JalbeRio, //菜单项，沪深B2B 定制版
        Fund_B2B_JalbeRio, //菜单项，基金B2B 定制版
        Bonds_B2B_JalbeRio, //菜单项，债券 B2B 定制版
        NewThreeBoard_B2B_JalbeRio,//菜单项，新三版 B2B 定制版
        REITs_B2B_JalbeRio, //菜单项，REITs B2B 定制版

        SHSZ_B2B_NorreTix, //菜单项，沪深B2B 定制版
        Fund_B2B_NorreTix, //菜单项，基金B2B 定制版
        Bonds_B2B_NorreTix, //菜单项，债券 B2B 定制版
        NewThreeBoard_B2B_NorreTix,//菜单项，新三板 B2B 定制版
        REITs_B2B_NorreTix //菜单项，REITs B2B 定制版

    };
}
