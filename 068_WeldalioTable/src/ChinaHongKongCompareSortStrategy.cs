/*
 * Sort strategy whose GetSecuritiesAsync returns a new, empty ListSecuritiesAndTotalCount without
 * reading any of its arguments or issuing any request.
 */
using Weldalio.Context;
using Weldalio.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Table
{
    class ChinaHongKongCompareSortStrategy : ISecuritySortStrategy
    {
        public async Task<ListSecuritiesAndTotalCount> GetSecuritiesAsync(Block block, ISecuritySortArg sortArgs, Security security, TableBusinessBase bussiness, HashSet<Field> requestFields, IRequestService requestService)
        {
            return new ListSecuritiesAndTotalCount();
        }
    }
}
