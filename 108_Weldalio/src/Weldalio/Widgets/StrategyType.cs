namespace Weldalio.Widgets
{
    /// <summary>
    /// The kind of strategy a recommended block comes from.
    /// </summary>
    public enum StrategyType
    {
        TodayChance,
        ZCXChance,
        Shape,
        Clk
    }
}
