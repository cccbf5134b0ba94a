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
        HowMoney = money,
        // 089's new bid/ask board and its full-speed side: the lot count (volum, float_show, HandNum,
        // total_count, Hand) and the money amount (secs, money_show, AmountNum, money_summary).
        volum = hand,
        float_show = hand,
        HandNum = hand,
        total_count = hand,
        Hand = hand,
        secs = money,
        money_show = money,
        AmountNum = money,
        money_summary = money,
        // 108's new bid/ask board widget: the money amount (jine) and the lot count (shou).
        jine = money,
        shou = hand
    }
}
