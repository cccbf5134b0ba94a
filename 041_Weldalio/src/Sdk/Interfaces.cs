/*
 * Declares three small interfaces for controls: a nullable auction-display flag, a bid/ask sign
 * refresh, and a bid-count display setter.
 */
namespace Weldalio.Sdk
{
    public interface IAuctionTypeSettable
    {
        bool? IsShowAution { get; set; }
    }

    public interface IBidAskDateReplyed
    {
        void RefreshBidAskSigns();
    }

    public interface IBidCountShow
    {
        void SetBidCountShowType(bid_count_show_type _bidCountShowType);
    }
}
