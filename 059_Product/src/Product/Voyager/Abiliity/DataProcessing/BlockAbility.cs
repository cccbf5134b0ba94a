/*
 * Answers block queries for the ability layer. Constituent securities come from the context's
 * IBlockManager. The market-or-theme kind and the market list come from SecurityToBlock.instance.
 * Whether a block is enabled is a lookup in a fixed list of blocks.
 */
using Weldalio.Context;
using Weldalio.ContextImpl;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Ability.Block;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Product.Voyager.Abiliity.DataProcessing
{
    class BlockAbility : IBlockAbility
    {
        /// <summary>
        /// Only blocks in this list pass IsBlockEnable; every other block reports disabled.
        /// </summary>
        private readonly List<Block> _blocks = new List<Block>
        {
            Blocks.sh_through,//沪港通
            Blocks.hK_XHIndex,//新恒生指数
            Blocks.hk_AllIndex,//虚拟板块-指数全体
            Blocks.hK_NDIndex,//香港国企指数
            Blocks.hk_CrossIndex,//香港期货单指数
            Blocks.hk_all,//香港全部
            Blocks.hk_hcg,//港股红筹
            Blocks.hk_gqhg,//港股港企H股
            Blocks.hk_hzcfg,//港股含B港股
            Blocks.hk_main,//香港主板
            Blocks.hk_cyb,//创业板
            Blocks.HongKongFuturesIndex,//香港期货指数
            Blocks.HongKongFuturesStock,//香港期货股票
            Blocks.HongKongFuturesInterestRate,//香港期货利率
            Blocks.HongKongCommodity,//香港期货商品
            Blocks.HongKongExchange,//离岸人民币牌价
            Blocks.hk_nxz,//南向资金合计
            Blocks.hk_rgz//南向资金流入合计
        };

        public IEnumerable<Weldalio.Core.Security> GetBlockConstituentStocksAsync(Weldalio.Core.Block blockId)
        {
            // blockId must map to a SystemBlockSecurityGroup; otherwise the as-cast yields null
            // and the next line throws NullReferenceException.
            var blockSecurityGroup = WeldalioContextHelper.WeldalioContext.GetInterface<IBlockManager>().GetSecurityGroup(blockId) as SystemBlockSecurityGroup;
            var result = blockSecurityGroup.GetSecurities();
            return result;
        }

        public BlockType GetBlockType(Weldalio.Core.Block blockId)
        {
            if (SecurityToBlock.instance.IsMarketBlock(blockId))
            {
                return BlockType.Market;
            }
            // Any block that is not a market block is reported as a theme.
            return BlockType.Theme;
        }

        public IEnumerable<Market> GetMarkets(Weldalio.Core.Block blockId)
        {
            return SecurityToBlock.instance.GetMarkets(blockId);
        }

        public bool IsBlockEnable(Weldalio.Core.Block blockId)
        {
            // List.Contains is a linear scan that uses Block's equality.
            return _blocks.Contains(blockId);
        }
    }
}
