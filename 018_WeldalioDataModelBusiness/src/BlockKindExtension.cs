using Weldalio.Core;

namespace Weldalio.DataModel.Business
{
    /// <summary>
    /// The kinds of block the paint grid's request functions tell apart.
    /// </summary>
    public static class BlockKindExtension
    {
        /// <summary>
        /// A block that stands for the grid's list of markets (Blocks.market_type, the market list):
        /// its rows are the markets' securities, asked of the server by market.
        /// </summary>
        public static bool IsMultiMarketsBlock(this Block block)
        {
            return block == Blocks.market_type;
        }

        /// <summary>
        /// A block whose rows the grid itself holds and orders: its local list
        /// (Blocks.local_securities), its list of markets, or the option watch board's items.
        /// </summary>
        public static bool IsLocalSecuritiesBlock(this Block block)
        {
            return block == Blocks.local_securities || block.IsMultiMarketsBlock() || block == Blocks.OptionWatchAssist;
        }

        private static readonly Block[] ForeignBlocks =
        {
            Blocks.foreign_futures, Blocks.NewYork_Nymex, Blocks.NewYork_Comex, Blocks.Chicago_Cbot, Blocks.Chicago_CME,
            Blocks.London_Ice, Blocks.NewYork_Ice, Blocks.Singapore_Sgx, Blocks.HongKongFutures, Blocks.HongKongFuturesIndex,
            Blocks.HongKongFuturesStock, Blocks.HongKongFuturesInterestRate, Blocks.HongKongFuturesOtherMarket,
            Blocks.HongKongCommodity, Blocks.HongKongExchange, Blocks.Malaysia_Bmd, Blocks.London_Lme,
        };

        /// <summary>
        /// A foreign (outside) market's block: the blocks Blocks lists under its outside-markets region,
        /// and the outside futures' continuous block.
        /// </summary>
        public static bool isForeignBlock(this Block block)
        {
            return System.Array.IndexOf(ForeignBlocks, block) >= 0;
        }
    }
}
