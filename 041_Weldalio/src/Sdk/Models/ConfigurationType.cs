namespace Weldalio.Sdk.Models
{
    /// <summary>
    /// The configuration requests of the web gateway (WeldalioConfiguration), sent as config_type:
    /// periods, the grid lines, stock notes, the price adjustment and the trading login.
    /// </summary>
    public enum ConfigurationType
    {
        QueryPeriod,
        GoToPeriod,
        SetGridLine,
        AddStockNote,
        DeleteStockNote,
        QueryStockNote,
        UpdateStockNote,
        ForwardFuquan,
        BackwardFuquan,
        ExcludeFuquan,
        XiaDanLogin,
    }
}
