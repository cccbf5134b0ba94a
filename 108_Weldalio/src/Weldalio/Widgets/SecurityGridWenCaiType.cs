namespace Weldalio.Widgets
{
    /// <summary>
    /// Where the recommendation result grid takes its securities from.
    /// </summary>
    public enum SecurityGridWenCaiType
    {
        None,
        iWencai,
        StockPool,
        MultitrayStockPool
    }
}
