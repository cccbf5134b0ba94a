namespace Weldalio.Api.Quotes
{
    public static class RiseType
    {
        public static RiseFallModeType ShowRiseType { get; set; }
        public enum RiseFallModeType
        {
            SettlementPrice,
            ClosingPrice,
            OpenPrice,            
            // The rise-and-fall helper's modes (next free, Ruling 3).
            NormalModel,
            OpenDiffAll,
            // The header schemes' names of the three reference prices (Ruling 3: the same modes).
            RiseFallByPrevClose = ClosingPrice,
            RiseFallByPrevSettle = SettlementPrice,
            RiseFallByOpen = OpenPrice,
        }
    }
}
