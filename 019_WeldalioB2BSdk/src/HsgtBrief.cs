/*
 * Holds string key constants, each prefixed "HsgtBrief.", and two fixed index securities for
 * shared use. It also defines an interface through which an implementer exposes a list of disabled
 * board keys that callers can read or replace.
 */
using System.Collections.Generic;
using Weldalio.Core.DataModel;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.B2BSdk
{
    public static class HsgtBriefDataModel
    {
        public const string TradeDate = "HsgtBrief.TradeDate";
        public const string MarketStatusKey = "HsgtBrief.MarketStatus";
        public const string CreditAvailabilityStatus = "HsgtBrief.CreditAvailabilityStatus";
        public const string RemainingLimitKey = "HsgtBrief.RemainingLimit";

        public const string TransactionStatusKey = "HsgtBrief.TransactionStatus";
        public const string IsOpeningBiddingKey = "HsgtBrief.IsOpeningBidding";
        public const string IsClosingBiddingKey = "HsgtBrief.IsClosingBidding";
        public const string IsMarketFluctuationKey = "HsgtBrief.IsMarketFluctuation";
        /// <summary>
        /// The auto-property initializer runs once, so every read of this property returns the same
        /// Security instance; the same holds for ShenZhenIndex.
        /// </summary>
        public static Security ShangHaiIndex { get; } = new Security(Markets.USKI, "HxI001");
        public static Security ShenZhenIndex { get; } = new Security(Markets.UZKI, "HxI002");
    }

    public interface IHsgtBriefBoardSettable
    {
        List<string> DisableBoardKeys { get; set; }
    }
}
