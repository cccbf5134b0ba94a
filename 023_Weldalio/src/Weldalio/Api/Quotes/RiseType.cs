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
            // The rise-and-fall helper's modes.
            NormalModel,
            OpenDiffAll,
            // The header schemes' names of the three reference prices (the same modes).
            RiseFallByPrevClose = ClosingPrice,
            RiseFallByPrevSettle = SettlementPrice,
            RiseFallByOpen = OpenPrice,
            // 016's chart settings panel's names of the same three modes.
            Settlement_Price = SettlementPrice, This_Closing_Price = ClosingPrice, Open_Price = OpenPrice,
            // 108's paint grid's names: the quote mode shows futures rises (against the settlement), the contract mode
            // rises against the previous close, the open mode against the open.
            Quote = SettlementPrice,
            Contract = ClosingPrice,
            Open = OpenPrice,
            // 108's option grids' names of the previous close and settlement modes.
            PreClose = ClosingPrice,
            PreSettlement = SettlementPrice,
        }
    }
}
