namespace Weldalio.Sdk
{
    /// <summary>
    /// Sort mode for the self-selected list. The number and colour sorts depend on the marks set on
    /// each row.
    /// </summary>
    public enum SelfStockSortType
    {
        DefaultSort = 0,
        NumberCheckSort = 1,
        ColorCheckSort = 2,
    }
}
