namespace Weldalio.Table
{
    /// <summary>
    /// Which favourites a favourites table shows.
    /// </summary>
    public enum SelfStockType
    {
        Stock,
        HK,
    }
}
