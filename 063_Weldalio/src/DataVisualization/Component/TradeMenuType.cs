namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// Which trade line a chart menu item switches (entrusted orders, positions, conditional orders):
    /// it picks the login prompt shown when the line is turned on before the trade client logs in.
    /// </summary>
    public enum TradeMenuType
    {
        TradeEntrustMenu,
        PositionMenu,
        TradeConditionMenu,
    }
}
