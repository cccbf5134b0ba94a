namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Side of the order queue asked for.
    /// </summary>
    public enum OrderType
    {
        Buy = 0,
        Sell = 1,
        /// <summary>No order type asked for.</summary>
        NoTypeOrder = 2
    }
}
