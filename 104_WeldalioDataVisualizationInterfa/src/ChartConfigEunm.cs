namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// 配置类型
    /// </summary>
    public enum ChartConfigEunm
    {
        /// <summary>
        /// 开平状态
        /// </summary>
        OpeningStatus = 0,

        /// <summary>
        /// 十字线
        /// </summary>
        Crosshairs = 1,

        /// <summary>
        /// 最新价
        /// </summary>
        LatestMarkedPrice = 2,

        /// <summary>
        /// 收盘价
        /// </summary>
        CloseingPrice = 3,

        /// <summary>
        /// 涨停价
        /// </summary>
        PriceRiseLimit = 4,

        /// <summary>
        /// 跌停价
        /// </summary>
        PriceDropLimit = 5,

        /// <summary>
        /// 最高最低价
        /// </summary>
        MarHighAndLowStatus = 7,

        /// <summary>
        /// 倒计时
        /// </summary>
        CountDownStatus = 8,

        /// <summary>
        /// 分时均线
        /// </summary>
        TrendAverageStatus = 9,

        /// <summary>
        /// 十字浮窗
        /// </summary>
        CrossFloat = 10,

        /// <summary>
        /// K线间隙
        /// </summary>
        KLineGap = 11,

        /// <summary>
        /// K线类型
        /// </summary>
        KLineType = 14,

        /// <summary>
        /// 分时曲线
        /// </summary>
        TrendLine=15,

        /// <summary>
        /// 汉分单线
        /// </summary>
        HanfingSingleLine=16,

        /// <summary>
        /// 持仓成本
        /// </summary>
        CostLine=17,

        /// <summary>
        /// 盈损线
        /// </summary>
        ProfitAndStop=18,

        /// <summary>
        /// 涨停显示
        /// </summary>
        RiseAndFallMode=19,

        /// <summary>
        /// 涨停坐标
        /// </summary>
        PriceLimitCoordinates=20,

        /// <summary>
        /// 集合竞价
        /// </summary>
        CallAuction=21,

        /// <summary>
        /// 坐标开关
        /// </summary>
        CoordinateSwitch=22,

        /// <summary>
        /// 坐标翻转
        /// </summary>
        CoordinateFlipStatus=23,

        /// <summary>
        /// 纵轴坐标
        /// </summary>
        VerticalAxisCoordinates=24,

        /// <summary>
        /// 横轴坐标
        /// </summary>
        HorizontalAxisCoordinates=25,

        /// <summary>
        /// K线参数
        /// </summary>
        KLineParameter = 26,

        /// <summary>
        /// 预警线
        /// </summary>
        ShowWarningLine = 27,

        /// <summary>
        /// 条件单
        /// </summary>
        ConditionSheet = 28,

        /// <summary>
        /// 价量精灵
        /// </summary>
        MultiTrendMemory=29,

        /// <summary>
        /// K线滚轮缩放指数
        /// </summary>
        KLineZoomIndexMemory=30,

        /// <summary>
        /// K线默认周期
        /// </summary>
        KLineTypeDefault = 31,

        /// <summary>
        /// 交易设置
        /// </summary>
        TradeSetting = 32,

        /// <summary>
        /// K线图主轴翻转
        /// </summary>
        KLineAxisOverTurn = 33,

        /// <summary>
        /// K线图副轴翻转
        /// </summary>
        KLineDeputyAxisOverTurn = 34,

        /// <summary>
        /// 分时坐标轴类型
        /// </summary>
        TrendAxisType = 35,

        /// <summary>
        /// The explicit numbers have gaps such as 6, 12 and 13, and Defalut is 100, so the values
        /// must not be renumbered or filled in without checking every use of them.
        /// </summary>
        Defalut = 100
    }
}
