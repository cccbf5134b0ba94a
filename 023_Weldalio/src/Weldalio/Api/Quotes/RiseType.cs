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
        }
    }
}
