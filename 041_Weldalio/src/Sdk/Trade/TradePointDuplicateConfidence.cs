namespace Weldalio.Sdk.Trade
{
    /// <summary>
    /// How sure CandleTradePointDuplicateRule is that two trade points are one trade: a different
    /// deal, the same order row by its contract, time, side, price and amount, or the same deal number.
    /// </summary>
    public enum TradePointDuplicateConfidence
    {
        NotSame,
        LikelySame,
        SureSame,
    }
}
