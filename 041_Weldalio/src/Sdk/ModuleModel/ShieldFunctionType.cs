namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// The functions a page can switch off in its widgets.
    /// </summary>
    public enum ShieldFunctionType
    {
        AccountTrade,
        AmountStatistics,
        Auction,
        CSVExport,
        DarkPool,
        DetailTradesSubScribe,
        DisableRightMenu,
        Drag,
        L2_menu,
        MarketMaker,
        MouseWithBoard,
        Postmarket,
        Premarket,
        SEAQ,
        ShieldAddSelfBar,
        ShieldAfterTrade,
        ShieldFontBlink,
        ShieldQuoteDelayed,
        ShiledAddSelfButton,
        ShiledNameColor,
        ShowDealTip,
        ShowDetailDialog,
        TRADE_COUNT,
        TRADE_DETAIL,
        TRADE_SUBSCRIBE,
        TickSelectionViaAlt,
    }
}
