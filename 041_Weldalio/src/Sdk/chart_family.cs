namespace Weldalio.Sdk
{
    /// <summary>
    /// The chart families the client can show. Each value is the stable id used to select a chart,
    /// so do not renumber them.
    /// </summary>
    public enum chart_family
    {
        trend = 0,
        candle = 1,
        tick = 2,
        money_effect = 3,
        big_trade = 4,
        strength = 5,
        offshore_funds = 6,
        invest = 7,
        hlz = 8,
        trade = 9,
        zdjs = 10,
        // The old engine's time axis (051) and the watch tools name these three; the next free ids.
        normal_stock = 11,
        hg_nd = 12,
        SH_Index = 13,
        // The chart engine of 108's Weldalio.Widgets (its series, axes, packs and mask) names these; the next free ids.
        N6 = 14,
        PHASE = 15,
        Stock = 16,
        cfHorizontalBar = 17,
        cfKxyd = 18,
        data = 19,
        data_board_chart = 20,
        follow_minute = 21,
        minute = 22,
        normal = 23,
        ohlc = 24,
        outer = 25,
        pen_series = 26,
        radar_chart = 27,
        section = 28,
        // The chart group (ChartGroupWidget), its packs and HistorySuperTraderPage name these; the next free ids.
        Main = 29,
        business_pie = 30,
        f_analysis_chart = 31,
        fx = 32,
        hlz_bar = 33,
        info_mine_bar = 34,
        k_v = 35,
        petri_sutra = 36,
        quotation = 37,
        quote_view = 38,
        scalping = 39,
        strength_rationg = 40,
        tick_by_tick = 41,
        time_series = 42,
        track_analy = 43,
        transaction_trends = 44,
    }
}
