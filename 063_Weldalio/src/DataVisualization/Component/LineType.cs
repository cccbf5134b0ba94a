namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The kinds of <see cref="TradeLine"/> the trade condition line draws: an entrust (a resting order, its
    /// <see cref="EndalriVo"/>), a condition order, and the pending price line of the order window.
    /// </summary>
    public enum LineType
    {
        EndalriVo,
        ConditionLine,
        PriceLine,
    }
}
