/*
 * Asks the request service for a sorted page of the block's securities and, when that page is not
 * empty, requests realtime values of the sort field for those securities. An exception from either
 * request is logged as a warning and does not reach the caller. The method returns the result
 * object it creates at its start.
 */
using Weldalio.Core.Protocols;
using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Table
{
    public class LocalFieldSortStrategy : ISecuritySortStrategy
    {
        public async Task<ListSecuritiesAndTotalCount> GetSecuritiesAsync(Block block, SortArgs sortArgs, Security security, TableBusinessBase bussiness, HashSet<Field> requestFields, IRequestService requestService)
        {
            var securitiesAndTotalCount = new ListSecuritiesAndTotalCount();
            try
            {
                var preRes = await requestService.RequestInterface.RequestSortedCollectionV2(block.id, sortArgs);
                List<Security> securities = new SortedCollectionReplyData(preRes, sortArgs).securities;
                if (securities.Any())
                {
                    var datas = await requestService.RequestInterface.RequestRealtimeV2(securities, new List<QuoteField>() { sortArgs.sort_by as QuoteField });
                    // All is true on an empty sequence, so a reply with no responses also takes
                    // this early return.
                    if (datas.All(rsp => rsp.IsBad)) return securitiesAndTotalCount;
                }
            }
            catch (Exception ex)
            {
                Logger.Warning("本地排序失败" + ex,true);
            }
            return securitiesAndTotalCount;
        }
    }
}
