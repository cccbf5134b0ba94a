namespace Weldalio.Common
{
    /// <summary>
    /// 指定走势图控件类型
    /// </summary>
    public enum TrendComponentTypes
    {
        /// <summary>
        /// Members take implicit values from zero in declaration order, so inserting or reordering
        /// changes every later value that is stored or compared as a number.
        /// </summary>
        SHSZ,               //-分时图
        Fund,               //-分时图
        INDEX,              //-分时图
        IndexFutureAndGoldSpot,//-分时图
        hongkongAndglobal,    //-分时图
        usa,                //-分时图
        Block,              //-分时图
        uk,                 //-分时图
        YesterdayUpperBlock, //-分时图
        Exchange,            //-分时图
        Bonds,               //-分时图
        NewThreeBoard,       //-分时图
        NewQuotationOrMarketDefault, //-分时图
        /// <summary>
        /// Unlike its neighbours, this is the free standard-edition real-time intraday chart for
        /// index futures.
        /// </summary>
        FuturesIndex,   //期指实时免费普通版分时图
        REITs,               //-分时图
        Mini,           //迷你走势图
        /// <summary>
        /// Without the floating five-level quote, the open and close points of the current area
        /// come from the size of the waiting frame.
        /// </summary>
        MiniWithoutFloat, //没有浮动五档的迷你图，通过等待框体的大小确认当前区域的开收点
        MiniWithoutHeader,//没有左上角票面放置迷你图，通过等待框体的大小确认当前区域的开收点 
        MiniMultiStock, //多股票迷你走势图
        SuperTrade, //超级交易员迷你走势图
        MiniWithMenu, //带菜单栏迷你走势图
        TrendPlayback,         //分类风云走势回放

        /// <summary>
        /// The B2B variants start here; keep new members at the end so existing numeric values stay
        /// stable.
        /// </summary>
        SHSZ_B2B,               //沪深-分时图 B2B
        Fund_B2B,               //基金-分时图 B2B
        INDEX_B2B,              //指数-分时图 B2B
        Bonds_B2B,              //债券-分时图 B2B
        NewThreeBoard_B2B,              //新三板-分时图 B2B
        REITs_B2B,              //reits-分时图 B2B
        /// <summary>
        /// This single B2B member covers both Hong Kong and US stocks.
        /// </summary>
        HongKong_B2B,           //港股美股-分时图 B2B

        /// <summary>
        ///  分时-沪深
        /// </summary>
        SHSZ_B2B_JalbeRio,               //沪深-分时图 B2B定制版
        /// <summary>
        ///  分时-基金
        /// </summary>
        Fund_B2B_JalbeRio,               //基金-分时图 B2B定制版
        /// <summary>
        ///  分时-债券
        /// </summary>
        Bonds_B2B_JalbeRio,              //债券-分时图 B2B定制版
        /// <summary>
        ///  分时-reist
        /// </summary>
        REITs_B2B_JalbeRio,              //reits-分时图 B2B定制版

        /// <summary>
        ///  分时-沪深
        /// </summary>
        SHSZ_B2B_NorreTix,               //沪深-分时图 B2B定制版
        /// <summary>
        ///  分时-基金
        /// </summary>
        Fund_B2B_NorreTix,               //基金-分时图 B2B定制版
        /// <summary>
        ///  分时-债券
        /// </summary>
        Bonds_B2B_NorreTix,              //债券-分时图 B2B定制版
        /// <summary>
        ///  分时-reist
        /// </summary>
        REITs_B2B_NorreTix,              //reits-分时图 B2B定制版
        None,                           //无走势图组件
        MiniTrendWithoutTool,           //Mini版走势图
        MiniTrendWithoutFloatWindow,    //Mini版走势图(去除浮窗)
        // The trend charts of 002's mini chart group's solo multi-period, candle-in-trend and multi-stock modes.
        SoloMultiPeriod,
        Win20,
        Win17,
        // 108's super-trade chart module asks its components (linked and not linked) so.
        LinkedAndNoLinked,
        // 032's B2B mini chart plug-in view asks its mini, no-float and multi-stock trend components so.
        MiniTrendB2BPlugin,
        MiniTrendNoFloatB2BPlugin,
        MiniTrendMultiStockB2BPlugin,
    }

    /// <summary>
    /// 股票五日图控件类型
    /// </summary>
    public enum TrendMenuItemsTypes
    {
        /// <summary>
        /// The summary calls these five-day chart types, but the per-member comments label them
        /// three-day menu items.
        /// </summary>
        SHSZ, //三日图，菜单项 -沪深
        Fund, //三日图，菜单项 -基金
        INDEX, //三日图，菜单项 -指数
        Default, //三日图，菜单项 -其它
        /// <summary>
        /// HUK groups the Hang Seng China index with UK stocks in one menu.
        /// </summary>
        HUK, //三日图，菜单项 -恒生国指\英股
        Bonds, //三日图，菜单项 -债券
        NewThreeBoard, //三日图，菜单项 -三板
        NewQuotationOrMarketDefault, //三日图，菜单项 -其它
        Mini,           //迷你走势图
        MiniMultiStock, //多股票迷你走势图
        /// <summary>
        /// Spelled SuperTrader here, but SuperTrade in TrendComponentTypes, so names do not match
        /// across the two enums.
        /// </summary>
        SuperTrader, //超级交易员走势图
        REITs_B2B, //三日图，菜单项 -批发-REITs
        SHSZ_B2B, //三日图，菜单项 -沪深
        Fund_B2B, //三日图，菜单项 -基金
        Bonds_B2B, //三日图，菜单项 -债券
        NewThreeBoard_B2B, //三日图，菜单项 -新三板
        HongKong_B2B, //三日图，菜单项 -港股美股

        /// <summary>
        /// 三日图-沪深 B2B定制 菜单
        /// </summary>
        SHSZ_B2B_JalbeRio, //三日图，菜单项 -沪深 B2B定制 菜单
        /// <summary>
        /// 三日图-基金 B2B定制 菜单
        /// </summary>
        Fund_B2B_JalbeRio, //三日图，菜单项 -基金 B2B定制 菜单
        /// <summary>
        /// 三日图-债券 B2B定制 菜单
        /// </summary>
        Bonds_B2B_JalbeRio, //三日图，菜单项 -债券 B2B定制 菜单

        /// <summary>
        /// 三日图-沪深 B2B定制 菜单
        /// </summary>
        SHSZ_B2B_NorreTix, //三日图，菜单项 -沪深 B2B定制 菜单
        /// <summary>
        /// 三日图-基金 B2B定制 菜单
        /// </summary>
        Fund_B2B_NorreTix, //三日图，菜单项 -基金 B2B定制 菜单
        /// <summary>
        /// 三日图-债券 B2B定制 菜单
        /// </summary>
        Bonds_B2B_NorreTix, //三日图，菜单项 -债券 B2B定制 菜单
        None, //无菜单项
        MiniTrend, //Mini版走势图 右键菜单项
       
    }

    /// <summary>
    /// 股票五日图菜单工具条类型
    /// </summary>
    public enum TrendMenuToolTypes
    {
        /// <summary>
        /// Only this toolbar enum has no customised-edition members, and SHSZ_B2B is its only B2B
        /// member.
        /// </summary>
        SHSZ, //五日图，工具条 -沪深A
        SHSZL2,  //五日图，工具条 -沪深L2
        Fund, //五日图，工具条 -基金
        INDEX, //五日图，工具条 -指数
        Default, //五日图，工具条 -其它
        Block, //五日图，工具条 -板块
        Bonds, //五日图，工具条 -债券
        NewThreeBoard, //五日图，工具条 -三板
        Mini,   //迷你走势图
        REITs, //五日图，工具条 -REITs
        SHSZ_B2B, //五日图，工具条 -沪深B2B
        None, //无工具条
    } // end enum
}
