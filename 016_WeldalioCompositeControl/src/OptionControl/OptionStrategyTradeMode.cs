namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// How the option board trades the chosen strategy: the board's modes (plain, price difference, proactive
    /// quote) and the trade manager's ways of building the legs (a group, several single legs, replacing a leg's
    /// security, a combined strategy, synchronised trading).
    /// </summary>
    public enum OptionStrategyTradeMode
    {
        Normal,
        PriceDiff,
        ProactiveQuote,
        IsGroup,
        IsMulti,
        IsReplaceSecurity,
        CombStrategyMode,
        TradeSync,
    }
}
