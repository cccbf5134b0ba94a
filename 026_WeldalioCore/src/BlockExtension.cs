/*
 * Extension methods on Block that test whether a block is a futures market block and map a block
 * to an exchange id; the two methods are independent and share no state.
 */
using Weldalio.DataModel.Business;
using System;

namespace Weldalio.Core
{
    public static class BlockExtension
    {
        /// <summary>
        /// True only when the block equals one of ten fixed futures blocks compared with ==; any
        /// other block yields false.
        /// </summary>
        public static bool isMarketBlock(this Block block)
        {
            return block == Blocks.shang_futures
            || block == Blocks.da_shang_futures
            || block == Blocks.zheng_shang_futures
            || block == Blocks.ShanghaiEngery
            || block == Blocks.HongKongFutures
            || block == Blocks.GuangZhouFutures
            || block == Blocks.HongKongFuturesIndex
            || block == Blocks.HongKongFuturesStock
            || block == Blocks.HongKongFuturesInterestRate
            || block == Blocks.HongKongFuturesOtherMarket;
        }

        /// <summary>
        /// Compares the block against five known blocks in order with Equals and returns the
        /// exchange id of the first match.
        /// </summary>
        public static string GetExchangeIdByBlock(this Block block)
        {
            if (block.Equals(Blocks.shang_futures))
            {
                return ExchangeIds.shanghai_futures;
            }
            else if (block.Equals(Blocks.ShanghaiEngery))
            {
                return ExchangeIds.ShangHaiEngeryTrust;
            }
            else if (block.Equals(Blocks.da_shang_futures))
            {
                return ExchangeIds.dalian_futures;
            }
            else if (block.Equals(Blocks.zheng_shang_futures))
            {
                return ExchangeIds.zhengzhou_futures;
            }
            else if (block.Equals(Blocks.shanghai_gold_exchange))
            {
                return ExchangeIds.SHGoldExchange;
            }
            else
            {
                // Every other block, including the Hong Kong and Guangzhou blocks that
                // isMarketBlock accepts, gets ExchangeIds.empty.
                return ExchangeIds.empty;
            }
        }
    }
}
