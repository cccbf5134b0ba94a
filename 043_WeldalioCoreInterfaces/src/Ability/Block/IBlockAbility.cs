using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.Ability.Block
{
    public enum BlockType
    {
        Market = 0,//市场代码
        Concept = 1,//概念代码
        Theme = 2,
        /// <summary>A block sorted over its constituent stocks: the product's non-market blocks (Theme).</summary>
        Bank = Theme,
    }

    /// <summary>
    /// Block lookups for constituents, block type and the markets a block covers.
    /// </summary>
    public interface IBlockAbility
    {
        bool IsBlockEnable(Core.Block blockId);
        /// <summary>
        /// Despite the Async suffix it returns IEnumerable directly, not a Task.
        /// </summary>
        IEnumerable<Security> GetBlockConstituentStocksAsync(Core.Block blockId);
        BlockType GetBlockType(Core.Block blockId);
        IEnumerable<Market> GetMarkets(Core.Block blockId);
    }
}
