namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Command identifiers for the quotation bar.
    /// </summary>
    public enum QuotationBarCommand
    {
        Trend,
        Candle,
        Tick,
        MutilPeriod,
        Period_Sel,
        F10,
        LeftButtonClick,
        RightButtonClick,
        Empty,
        // The chart grid's tab commands (ChartGridWidget): the pressed trend and candle buttons, the diagnosis
        // and more-periods tabs, and the period tabs by their period names.
        TrendPressed,
        CandlePressed,
        Diagnostic,
        MorePeriod,
        multiple_period,
        trend,
        tick,
        day
    }
}
