namespace Weldalio.Sdk.TradeData
{
    /// <summary>
    /// Which trade window the condition-order line last opened: none yet, the plain order window, or
    /// a condition order to buy or to sell started from a click on the chart.
    /// </summary>
    public enum ConditionOrderWndType
    {
        Unknown = 0,
        Trade = 1,
        ClickConditionBuy = 2,
        ClickConditionSell = 3,
    }
}
