namespace Weldalio.Plugins
{
    /// <summary>
    /// What the watch assist shows. The names are the option identities of the watch assist
    /// configuration (WatchAssistConst), which the menu compares with ToString().
    /// </summary>
    public enum DisplayFilters
    {
        AllMarket,
        FavourteStock,
        CurrentStcok,
        Index,
        Block
    }
}
