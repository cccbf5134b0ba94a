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
        // The old engine's time axis (051) and the watch tools name these three.
        normal_stock = 11,
        hg_nd = 12,
        SH_Index = 13,
        // The chart engine of 108's Weldalio.Widgets (its series, axes, packs and mask) names these.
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
        // The packs and series of 108's engine name these (the panes' own families).
        single_chart = 29,
        right_bottom = 30,
        mobile = 31,
        tdi = 32,
        other = 33,
        hline = 34,
        candle_minor = 35,
        SubChart = 36,
        secondary = 37,
        sub = 38,
        family_candle_bar = 39,
        future = 40,
        instrument = 41,
        extend_family = 42,
        time_series = 43,
        canvas = 44,
        trade_time = 45,
        trade_and_unsettled_profit_loss_and_margin_family = 46,
        af_msyh_line_1 = 47,
        tick_area_polyline_family = 48,
        price = 49,
        info_mine_bar = 50,
        hlz_bar = 51,
        bar = 52,
        MA = 53,
        Basic = 54,
        NONE = 55,
        quotation = 56,
        系列 = 57,
        vision = 58,
        // The chart group (ChartGroupWidget) and HistorySuperTraderPage name these.
        Main = 59,
        business_pie = 60,
        f_analysis_chart = 61,
        fx = 62,
        k_v = 63,
        petri_sutra = 64,
        quote_view = 65,
        scalping = 66,
        strength_rationg = 67,
        tick_by_tick = 68,
        track_analy = 69,
        transaction_trends = 70,
        f10 = 71,
        // The land-connect money pane's volume family and the ADTM pane's family.
        family_system_volume = 72,
        a = 73,
        // The money bargain-hunting pane (051's CandleFundBarginHuntingPack).
        Family_ZiJinChaoDi = 74,
        // The A/H panel's trend popup (081's HkWidthHsWidget).
        Us = 75,
        // 103's limit-up gene: the history trend popup of a limit-up day.
        dayhistory_with_jalsavan_amp = 76,
        // 108's tick panes (TickVolumePack, TickPositionPack: as 051's candle DMI pane) and the big-money trend pane's arrows.
        finance = 77,
        multi_arrows = 78,
        // Their other names for held families.
        kline = candle,
        candle_family = candle,
        // 049's i-wencai picker's names for its trend and candle charts.
        trend_mode = trend,
        candle_mode = candle,
        STOCK = Stock,
        stock = Stock,
        Trade = trade,
        INVEST = invest,
        Normal = normal,
        // 070's super-funds window's chart of the day's trades: the day's minute trend.
        DailyMinute = trend,
        // 108's DBCD pack's lower pane: the family of its sibling indicator panes (CandleCRPack's).
        bottom = other,
    }
}
