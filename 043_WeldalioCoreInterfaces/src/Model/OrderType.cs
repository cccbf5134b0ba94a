namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Side of the order queue asked for.
    /// </summary>
    public enum OrderType
    {
        Buy = 0,
        Sell = 1
    }
}
