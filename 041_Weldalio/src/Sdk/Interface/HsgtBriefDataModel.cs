/*
 * Shared names for a brief data set. It holds two fixed index securities and string keys, each
 * prefixed HsgtBrief., for values such as trade date, market status, remaining limit and the
 * bidding and fluctuation flags. Code that stores these values and code that reads them must use
 * the same strings.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk.Interface
{
    static public class HsgtBriefDataModel
    {
        public static Security ShangHaiIndex { get; } = new Security(Markets.USKI, "HxI001");
        public static Security ShenZhenIndex { get; } = new Security(Markets.UZKI, "HxI002");
        public const string TradeDate = "HsgtBrief.TradeDate";
        public const string MarketStatusKey = "HsgtBrief.MarketStatus";
        public const string CreditAvailabilityStatus = "HsgtBrief.CreditAvailabilityStatus";
        public const string RemainingLimitKey = "HsgtBrief.RemainingLimit";
        public const string TransactionStatusKey = "HsgtBrief.TransactionStatus";
        public const string IsOpeningBiddingKey = "HsgtBrief.IsOpeningBidding";
        public const string IsClosingBiddingKey = "HsgtBrief.IsClosingBidding";
        public const string IsMarketFluctuationKey = "HsgtBrief.IsMarketFluctuation";
    }
}
