namespace Weldalio.Sdk
{
    /// <summary>
    /// Commands sent from the quotation bar.
    /// </summary>
    public enum QuotationBarCommand
    {
        Trend,
        Candle,
        Tick,
        MutilPeriod,
        Period_Sel,
        F10,
        DigStock,
        LeftButtonClick,
        RightButtonClick,
        Empty,
    }
}
