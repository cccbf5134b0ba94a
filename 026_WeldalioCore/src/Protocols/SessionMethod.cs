namespace Weldalio.Core.Protocols {
    /// <summary>
    /// The methods of a V3 quote session; their protocol names are the keys of
    /// SessionMethodExtension.Methods, so the numbers here never reach the wire.
    /// </summary>
    public enum SessionMethod {
        Initialize,
        Candle,
        Caculation,
        BigDeal,
        OrderDetail,
    }
}
