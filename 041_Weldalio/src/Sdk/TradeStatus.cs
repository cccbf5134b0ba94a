namespace Weldalio.Sdk
{
    /// <summary>
    /// Market session phase. UnKnow is not 0, so when the phase cannot be worked out callers should
    /// fall back to it rather than to 0, which is PreMarket.
    /// </summary>
    public enum TradeStatus
    {
        PreMarket = 0,
        InTrading = 1,
        TradingHalt = 2,
        PostMarket = 3,
        ClosedMarket = 4,
        UnKnow = 5,
        /// <summary>The call-auction phase (StockTradeStatusInfo.IsCallAuction).</summary>
        PhaseCall = 6,
    }
}
