namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// How the entrust-detail indicator shows an order's size: by amount (万) or by lots (手). The
    /// indicator's selected scheme is read as this value, the first scheme being the amount.
    /// </summary>
    public enum OrderDisplayType
    {
        Money,
        Lot,
    }
}
