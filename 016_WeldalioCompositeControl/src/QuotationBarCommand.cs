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
        Empty
    }
}
