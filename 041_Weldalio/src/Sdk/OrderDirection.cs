namespace Weldalio.Sdk
{
    /// <summary>
    /// Explicit values 1 and 2 keep the numeric codes stable.
    /// </summary>
    public enum OrderDirection
    {
        Bid = 1,//买入
        Ask = 2,//卖出
        // 063's trend order-line menu items name them so (the same directions).
        buy = Bid,
        sell = Ask,
        // 059's CopyHqDataHandler names the entrust lines' directions so.
        Buy = Bid,
        Sell = Ask
    }
}
