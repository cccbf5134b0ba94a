/*
 * Defines string keys for product sub-pages; each is a constant made of the "Product." prefix and
 * a page name, and the class holds no instance state.
 */
namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// Being const, each value is copied into any assembly compiled against it, so changing one
    /// requires those callers to be rebuilt.
    /// </summary>
    public sealed class NewThreeSubPageKey
    {
        public const string NewThreeMainPage = "Product.NewThreeMainPage";
        public const string BiddingTransfer = "Product.BiddingTransfer";
        public const string MarketMakingLayer = "Product.MarketMakingLayer";
        public const string ContinuousBid = "Product.ContinuousBid";
        public const string BetterSelectLayer = "Product.BetterSelectLayer";
        public const string NewLayer = "Product.NewLayer";
        public const string BaseLayer = "Product.BaseLayer";
        public const string DirectedConvertibleBonds = "Product.DirectedConvertibleBonds";
        public const string PreferredStock = "Product.PreferredStock";
        public const string AShareDelisting = "Product.AShareDelisting";
        public const string BShareDelisting = "Product.BShareDelisting";
        public const string IssuingTransaction = "Product.IssuingTransaction";
        public const string FirstHang = "Product.FirstHang";
        public const string AddHang = "Product.AddHang";
        public const string ThreNewBoardIndex = "Product.ThreNewBoardIndex";
    }
}
