using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Core;

namespace Weldalio.Table
{
    /// <summary>
    /// Sorts a block of the user's own (a self block or a strategy's block): the block's list in
    /// the user's order, sorted as the table's own list.
    /// </summary>
    internal class SelfBlockOrStrategyBlockSortStrategy : ISecuritySortStrategy
    {
        public async Task<ListSecuritiesAndTotalCount> GetSecuritiesAsync(Block block, ISecuritySortArg sortArgs, Security security,
            TableBusinessBase bussiness, HashSet<Field> requestFields, IRequestService requestService)
        {
            var strategy = new LocalContractorSortStrategy
            {
                ListLocalSecurities = requestService.RequestInterface.GetSecuritiesByBlockIdAsync(block) ?? new List<Security>()
            };
            return await strategy.GetSecuritiesAsync(block, sortArgs, security, bussiness, requestFields, requestService);
        }
    }
}
