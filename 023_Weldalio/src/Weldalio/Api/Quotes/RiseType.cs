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
        }
    }
}
