namespace Weldalio.Sdk
{
    /// <summary>
    /// Shows order-book quantity in lots (hand) or as an amount of money.
    /// </summary>
    public enum bid_count_show_type
    {
        hand = 0,
        money = 1
    }
}
