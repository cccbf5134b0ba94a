/*
 * Sends block membership operations to one of two stores: self-defined and strategy blocks go to
 * BlockStockManager.current, and the my_favourite block goes to SelfStock. Add and delete throw
 * NotSupportedException for any other block, while IsInBlock returns false for one. Callers can
 * therefore query any block but may change only these two kinds.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using static Weldalio.Sdk.NewProtocol;

namespace Product.B2B
{
    /// <summary>
    /// 实现默认的板块操作，自选股，条件选股，自定义板块
    /// </summary>
    internal class DefaultBlockStockChangeSetable : IBlockStockChangeSetable
    {
        public bool AddSecurityToBlock(Block blockid, List<Security> codes)
        {
            // The self/strategy check comes before the my_favourite check, and all three methods
            // use this same order.
            if (blockid.IsSelfBlockOrStrategyBlock())
            {
                BlockStockManager.current.AddSecurityToBlock(blockid, codes);
                return true;
            }

            if (blockid.Equals(Blocks.my_favourite))
            {
                // The configured direction picks whether the new codes go at the head (true) or
                // the tail (false) of the favourites list.
                if (SystemConfig.Instance.BaseSet.AddStockDirectionType == AddStockDirectionType.Head)
                {
                    SelfStock.AddRange(codes, true);
                }
                else
                {
                    SelfStock.AddRange(codes, false);
                }
                return true;
            }

            throw new NotSupportedException("暂不支持操作的板块");

        }

        public bool DelBlock(Block blockid, List<Security> codes)
        {
            if (blockid.IsSelfBlockOrStrategyBlock())
            {
                BlockStockManager.current.DelBlock(blockid, codes);
                return true;
            }

            if (blockid.Equals(Blocks.my_favourite))
            {
                // Removal from favourites takes the whole list at once, with no head/tail setting
                // involved.
                SelfStock.RemoveRange(codes);
                return true;
            }

            throw new NotSupportedException("暂不支持操作的板块");
        }

        public bool IsInBlock(Block blockid, Security security)
        {
            if (blockid.IsSelfBlockOrStrategyBlock())
            {
                return BlockStockManager.current.IsInBlock(blockid, security);
            }

            if (blockid.Equals(Blocks.my_favourite))
            {
                return SelfStock.Contains(security);
            }

            // Unknown blocks are reported as not containing the security instead of throwing,
            // unlike the add and delete paths.
            return false;
        }
    }
}
