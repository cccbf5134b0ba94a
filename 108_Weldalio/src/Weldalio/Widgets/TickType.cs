namespace Weldalio.Widgets
{
    /// <summary>The class of a tick in an order's detail reply, the order classes' side bits (1 buy, 2 sell).</summary>
    public enum TickType
    {
        Buy = 1,
        Sell = 2,
    }
}
