using Weldalio.Core;

namespace Weldalio.DataModel.Business
{
    /// <summary>
    /// The kinds of block the paint grid's request functions tell apart (written from their callers).
    /// </summary>
    public static class BlockKindExtension
    {
        /// <summary>
        /// A block that stands for the grid's list of markets (Blocks.market_type, the market list):
        /// its rows are the markets' securities, asked of the server by market (Ruling 4).
        /// </summary>
        public static bool IsMultiMarketsBlock(this Block block)
        {
            return block == Blocks.market_type;
        }
    }
}
