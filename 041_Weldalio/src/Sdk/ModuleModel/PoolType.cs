namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// The kind of stock pool a strategy bar shows.
    /// </summary>
    public enum PoolType
    {
        CustomPool,
        LiquidityPool,
        BlockOfStrategy,
        StrategyFilterBoard,
        NegativeVsStrategyFilter,
        Self,
    }
}
