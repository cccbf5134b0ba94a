namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The chart context-menu items a page's menu configuration lists by name (FuncComponentConfigManager and
    /// SubPageChartGroupConfig parse each configured value with Enum.Parse; ComponentsHelpers makes the item).
    /// The members are the names the callers use, in the order they first name them.
    /// </summary>
    public enum IMenuItemsTypecs
    {
        F10_ITEM_RIGHT_MENU,
        F10_ITEM_REMOVE_FAVORITE_MENU,
        ADD_BLOCK_SIMPLE,
        SPLITER_MENU,
        STOCKB_SPLITER_MENU,
        KLINE_PRICE_TISHI,
        TradeLine,
        OtherSeting,
        ShowCap,
        LIMIT_UP_AXIS_ITEM,
        AUCTION_ITEM,
        MENU_OVERLAP,
        MENU_OVERLAP_INIDICATOR,
        STOCK_NOTES,
        SHOW_MARK,
        CANDLE_REPORT,
        DATA_EXPORT,
        SHOW_OWNING_BLOCK,
        NEW_SUPER_TRADE,
        STOCK_WARN_ITEM,
        CHUQUAN_ITEM,
        KXYDMERIGE_ITEM,
        TREND_INFO_MINE,
        DRAGFLOATWINDOW_ITEM,
        MA_LINE,
        REAL_TIME_VALUATION_LINE,
        UNDERLYING_STOCK_LINE,
        GarviTiaCopurierMenuItem,
        TREND_BIG_TRADE,
        MENU_DELEGATE,
        TREND_VOLUME_MONITOR,
        CHIP10LIVE_MENU_ITEM,
        FreeMemoryCleanUp,
        SIMPLE_F10,
        VOLUMEMONITORPUSH,
        TrendPlayBack,
        TrendOrderBidLine,
        TradeMarkClose,
        SaleStrength,
        Hongtou,
        // The trade-mark menu FuncComponentConfigManager adds where the BTS marks are on: the TradeLine case makes it.
        TradeMark = TradeLine,
    }
}
