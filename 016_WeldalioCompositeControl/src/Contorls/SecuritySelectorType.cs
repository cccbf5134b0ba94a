namespace Weldalio.CompositeControl.Contorls
{
    /// <summary>
    /// What the contract picker (SecuritySelectorCtl) and the contract search box pick a contract
    /// for; each kind has its own grid columns.
    /// </summary>
    public enum SecuritySelectorType
    {
        /// <summary>A contract to hold a position in: symbol, default lots, main-contract mark.</summary>
        Positioning = 0,
        /// <summary>An option's underlying: only contracts that have options, with their names.</summary>
        TargetSecurity = 1,
        /// <summary>A contract to move a position to: symbol and contract name.</summary>
        RePositionSecurity = 2,
        /// <summary>A contract to trade (the strategy window's variety picker, which lists several product classes): the positioning layout, the only one with a multi-class form.</summary>
        TradeSecurity = Positioning,
    }
}
