/*
 * Extension methods that classify a Block by its id. One delegates the combined self-or-strategy
 * test. Two split that set by whether the id appears in the current manager's strategy block list.
 * The last checks membership in the manager's block list.
 */
namespace Weldalio.Sdk
{
    using System.Linq;
    using Weldalio.Core;

    public static class BlockExtension
    {
        /// <summary>
        /// 板块是否为策略或者自选
        /// </summary>
        /// <param name="block"></param>
        /// <returns></returns>
        public static bool IsSelfBlockOrStrategyBlock(this Block block)
        {
            return NewProtocol.BlockStock.IsSelfBlockOrStrategyBlock(block);
        }

        /// <summary>
        /// 是否为策略
        /// </summary>
        /// <param name="block"></param>
        /// <returns></returns>
        public static bool IsStrategyBlock(this Block block)
        {
            // This and IsSelfBlock both fetch the strategy list and scan it by id on every call.
            // For a block that passes the first test, exactly one of the two returns true.
            return block.IsSelfBlockOrStrategyBlock()
                && BlockStockManager.current.GetStragyBlockList().Any(b => b.id == block.id);
        }

        /// <summary>
        /// 是否为自选
        /// </summary>
        /// <param name="block"></param>
        /// <returns></returns>
        public static bool IsSelfBlock(this Block block)
        {
            return block.IsSelfBlockOrStrategyBlock()
                && !BlockStockManager.current.GetStragyBlockList().Any(b => b.id == block.id);
        }

        /// <summary>
        /// 是否是自定义板块(包括自选板块和策略板块)
        /// </summary>
        /// <param name="block"></param>
        /// <returns></returns>
        public static bool IsSelfDefineBlock(this Block block)
        {
            // IsBad is checked first, so the list lookup is skipped when it is set. Unlike the two
            // methods above, this does not call IsSelfBlockOrStrategyBlock.
            return !block.IsBad && BlockStockManager.current.GetBlockList().Any(b => b.id == block.id);
        }
    }
}
