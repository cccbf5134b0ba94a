namespace Weldalio.Sdk
{
    /// <summary>
    /// Shows order-book quantity in lots (hand) or as an amount of money. The level-2 boards name
    /// the lot count count/Vol and the money amount amount/BidCost/show_amount/HowMoney.
    /// </summary>
    public enum bid_count_show_type
    {
        hand = 0,
        money = 1,
        count = hand,
        Vol = hand,
        amount = money,
        BidCost = money,
        show_amount = money,
        HowMoney = money
    }
}
