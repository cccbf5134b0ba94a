namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// Where an order's price comes from, as the order-price line (063's OrderLineChartFunction) reads it:
    /// a price the user set, drawn as given, or the close price (the latest quote), which the line follows.
    /// </summary>
    public enum OrderPriceType
    {
        Custom,
        ClosePrice,
    }
}
