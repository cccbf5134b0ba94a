namespace Weldalio.Sdk.FuturePro
{
    /// <summary>
    /// Shortcut actions. None means no shortcut is bound.
    /// </summary>
    public enum ShortCutType
    {
        None,
        Embed,
        Layout,
        RefreshTitle,
        Setting,
        SwitchQuotesBoard,
        LockSecuritySearch,
        RefreshInputVolumn,
        CloseTrade,
        Transfer,
        TradeToolBar,
        SettlementQueryAndPasswordModify,
        CFMMC,
        ShowOrHiddenTrade,
        SwitchCandlePeriod,
        /// <summary>
        /// Each Reverse value steps through the list in the opposite direction to its pair.
        /// </summary>
        ReverseSwitchCandlePeriod,
        SwitchCandlMainIndicator,
        ReverseSwitchCandlMainIndicator,
        HideCandlMainIndicator,
        SwitchCandlSubIndicator,
        ReverseSwitchCandlSubIndicator,
        HideCandlSubIndicator,
        DrawLine,
        OverLap,
        DrawWarnLine,
        DrawConditionLine,
        ConditionOrder,
        StopLossOpen,
        // The chart group's shortcuts (indicator panes, overlay, the measure warning).
        ShowTopKIndicator,
        HideTopKIndicator,
        SwitchTopKIndicator,
        ShowSubKIndicator,
        HideSubKIndicator,
        SwitchSubKIndicator,
        Overlap,
        ShowMeasureWarn,
        // 002's main chart page's futures keys (a period to the left or right, the year candles, the
        // intraday-spread period).
        Left,
        Right,
        AltYear,
        TransformToISPeriod,
    }
}
