/*
 * Requests the block percentage only for the favourites block or a self-defined block, once the
 * security list is known to be non-empty and the block valid.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Table;

namespace Weldalio.Widgets
{
    public class BlockSameFunction : ICommonStrategyFunction
    {
        public async Task GetRisePercentage(List<Security> securities, TableBusinessBase bussiness)
        {
            var block = bussiness.Block;
            // A null or empty list, or a null or bad block, returns without any request.
            if (securities == null || securities.Count == 0 || Weldalio.Core.Block.IsNullOrBad(block)) return;
            if (block.IsSelfDefineBlock() || block.Equals(Blocks.my_favourite))//自选股和自定义板块需要显示涨跌幅
            {
                await RequestTelsatixPercentage(block, bussiness);
            }
        }

        /// <summary>
        /// 请求板块复盘与股票涨跌幅
        /// </summary>
        public async Task RequestTelsatixPercentage(Block block, TableBusinessBase bussiness)
        {
            if (block == null || block.IsBad)
                return;
            // Only the one block id is requested, and the callback looks that id up in the
            // returned dictionary.
            BlockPencentageExtension.RequestBlocksPercentage(new List<int>() { block.id }, dic =>
            {
                var bol = BlockPencentageExtension.RESET_PERCENTAGE;
                dic.TryGetValue(block.id, out var percentage);
                return;
            });
        }
    }
}
