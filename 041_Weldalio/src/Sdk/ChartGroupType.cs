namespace Weldalio.Sdk
{
    /// <summary>
    /// The style of an old-engine chart group (chart_style_type of 051's and 108's chart group
    /// widgets and packs): the members their callers name, two generations in one enum, in the
    /// order the files name them, the older module (051) first; a few range tests compare them (for
    /// example "up to three_min").
    /// </summary>
    public enum ChartGroupType
    {
        MULTI_PERIOD_MODE, multl_period_group, trend_and_candle, candle_and_trade, normal, HealthyWalth,
        far_month_contract, day5, NORMAL, MARKETPREVIEW_ZQDC_HJQH, MARKETPREVIEW_ZQDC_K, DayTrend, DayTrendDouble,
        FiveDaysTrend, DayAndWeek, DayAndWeekDouble, trend, candle, mini_trend, GeneralChart, Trade_Trend_Candle,
        Mulit_Period_With_Candle, Main_Trend_Danmaku, MultiStockChart, MutilPeriodChart, simple, realtime,
        strength_K, tri_double, highlight_tick, Capital_Flow, Fast_Touch, Stategy, Analysis, Hold_cost,
        GroupChart, Zixuan, four_chart, tri_chart, CandleLongLine, OpenLongLine, OpenLongLineCorrectiveK,
        MultiPeriodChart, Normal, MarginTrading, power_today, charting_quotation, stock_chart, stockbar,
        stockbarFive, OneHalf, Row, NormalEnlarge, Trend, TrendEnlarge, adjacent, v4, v5, HF, more_staock_per_one,
        minute_k, rising_and_falling_trading, StyleTrendCandle, StyleMain_Candle, SmallWindow, SmallModel,
        big_f10, trend_ma_danmu, trend_ma_multi_period, arithmetic, index_group, FIVE_TREND, DAY, TREND_AND_MA,
        HK_DAY, FIVE_DAY, MULITY_MA, Relative, Compare, combine, six_grid, sz_bottom, futrues_contrast,
        min_tick, three_min, time_share_arbitrage_spread, one_row, ByWeek, ByMonth, market_deep, OverLapMulitPeriodChart,
        OverLapMulitForTypeChart, OverLapLightWidget, mulit_period, main_trend_with_danmaku, two_period,
        four_period, K, single_stock, blade, candle_chart, custom_group, right_likeGT, index_chart,
        cover_chart, None, MulityGroupType, PersonalizedCandle, Quotation, TickScatter, FuturesCandle,
        Contrast, ChartGroup_5_Multi_Period, ChartGroup_6_Multi_StockType, quotation, product, in_software_float_over_right_bottom_with_oneMinute_realTimeQuote_chart,
        IndexSetCombox_Bar, Index_bar, Quotation_MultiPeriod, TimeChart_not_CollectionLog, Main, Mutil,
        RedGreenPositive, mulity_trend, CandleChart, xyaxis_title_padding_4,
        // The chart group's quick-analysis and same-column multi-stock groups.
        快速分析, 多股同列,
        // The single-contract futures trend and candle groups (108 ChartGroupWidget's position requests).
        futures_single_trend, futures_single_candle,
    }
}
