/*
 * Maps a market Block to a short exchange ID string. It compares the block with five known Blocks
 * in turn and returns the constant for the first match. Any other block gives an empty string.
 */
using System;
using System.Collections.Concurrent;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Table.InternalModule.Helpers
{
    internal class BusinessHelper
    {
        /// <summary>
        /// ID strings returned by GetExchangeIdByBlock, held as static readonly fields rather than
        /// constants.
        /// </summary>
        internal sealed class ExchangeIdDefine
        {
            internal static readonly string ShanghaiFutureExchangeId = "SHFE";
            internal static readonly string DaLianFutureExchangeId = "DCE";
            internal static readonly string ZhengzhouFutureExchangeId = "CZCE";
            internal static readonly string ChinaFinanceExchangeId = "CFFEX";
            internal static readonly string ShanghaiEngeryExchangeId = "INE";
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins; e.g. a block equal to
        /// Blocks.ShanghaiEngery returns "INE". Equals is called on the argument, so a null block
        /// throws NullReferenceException.
        /// </summary>
        internal static string GetExchangeIdByBlock(Block block)
        {
            if (block.Equals(Blocks.shang_futures))
            {
                return ExchangeIdDefine.ShanghaiFutureExchangeId;
            }
            else if (block.Equals(Blocks.ShanghaiEngery))
            {
                return ExchangeIdDefine.ShanghaiEngeryExchangeId;
            }
            else if (block.Equals(Blocks.da_shang_futures))
            {
                return ExchangeIdDefine.DaLianFutureExchangeId;
            }
            else if (block.Equals(Blocks.zheng_shang_futures))
            {
                return ExchangeIdDefine.ZhengzhouFutureExchangeId;
            }
            else if (block.Equals(Blocks.shanghai_gold_exchange))
            {
                return ExchangeIdDefine.ChinaFinanceExchangeId;
            }
            // No match gives an empty string, not null.
            return "";
        }
    }
}
