namespace Weldalio.Widgets.NewElfKeyBoard
{
    /// <summary>
    /// How a pool matches the typed key (StockPoolAbstraction.PoolHowToMatch). No caller names a
    /// member yet, so the default value is the only one a pool holds.
    /// </summary>
    public enum MatchMethod
    {
    }
}
