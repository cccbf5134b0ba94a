namespace Weldalio.Core
{
    /// <summary>
    /// A trade-at-settlement (TAS) contract: the same market and code as the futures contract it trades
    /// at, marked by its type. The widget container makes one for a security that qualifies as a TAS
    /// contract; the candle and trend packs then also ask for the main-contract volume (QZXCJL). Written
    /// from those callers.
    /// </summary>
    public class SecurityTAS : Security
    {
        public SecurityTAS(Market market, Code code) : base(market, code)
        {
        }
    }
}
