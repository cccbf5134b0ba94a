namespace Weldalio.Table
{
    /// <summary>
    /// The flash a quotation cell's background shows when its value changes: none, rise or fall.
    /// </summary>
    public enum QuotationDynamicBackgroundKind
    {
        None,
        Rise,
        Fall,
    }
}
