namespace Weldalio.CompositeControl.WatchAssist
{
    /// <summary>
    /// The contracts a watch-assist screen covers. FuturesWatch and OptionWatch (and, for the settings
    /// pages, Futures and Option) pick the stored settings (check trees, parameters, self blocks) of
    /// the futures and the options watch assistant; Futures, Option and Mixture pick the settings
    /// pages and panels (Option panels take
    /// the option bounds, Stock ones the stock bounds); All lists every market.
    /// </summary>
    public enum WatchRange
    {
        Stock,
        Futures,
        Option,
        All,
        FuturesWatch,
        OptionWatch,
        Mixture,
    }
}
