/*
 * Serves the recent-stocks block. It fetches the recent securities from the self-stock service and
 * returns the mark-sort result when the sort field is a mark field. Otherwise it hands the same
 * list to a LocalContractorSortStrategy.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Context;

namespace Weldalio.Table
{
    public class RecentStockSortStrategy : ISecuritySortStrategy
    {
        public async Task<ListSecuritiesAndTotalCount> GetSecuritiesAsync(Block block, ISecuritySortArg sortArgs, Security security,
                  TableBusinessBase bussiness, HashSet<Field> requestFields, IRequestService requestService)
        {
            var strategy = new LocalContractorSortStrategy();
            var securities = TableServiceProvider.Instance.SelfStockService.GetRecentSecurities();
            if (MarkSortHelper.TryGetMarkSortResult(securities, sortArgs, out var markResult))
            {
                return markResult;
            }
            // The delegate gets the recent list through ListLocalSecurities rather than as an
            // argument, so the property is set before the call.
            strategy.ListLocalSecurities = securities;
            return await strategy.GetSecuritiesAsync(block, sortArgs, security, bussiness, requestFields, requestService);
        }
    }
}
