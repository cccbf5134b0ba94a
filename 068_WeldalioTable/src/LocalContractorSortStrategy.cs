using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Table
{
    /// <summary>
    /// Sorts a list the table holds itself (recent securities, a security's related ones): the
    /// serial-number column keeps the list's order, other columns are sorted by the server, and the
    /// securities the server leaves out follow the sorted ones.
    /// </summary>
    internal class LocalContractorSortStrategy : ISecuritySortStrategy
    {
        public List<Security> ListLocalSecurities { get; set; } = new List<Security>();

        public async Task<ListSecuritiesAndTotalCount> GetSecuritiesAsync(Block block, ISecuritySortArg sortArgs, Security security,
            TableBusinessBase bussiness, HashSet<Field> requestFields, IRequestService requestService)
        {
            var securities = new ListSecuritiesAndTotalCount();
            var list = ListLocalSecurities ?? new List<Security>();
            try
            {
                if (MarkSortHelper.TryGetMarkSortResult(list, sortArgs, out var markResult))
                {
                    return markResult;
                }

                securities.TotalCount = list.Count;
                if (list.Count == 0 || sortArgs.Field.Equals(QuoteFields.zero))
                {
                    securities.ListSecurities = SecuritySortRange.ListSecuritiesGetRange(list, sortArgs.Begin, sortArgs.Count);
                    return securities;
                }

                var sorted = await requestService.RequestInterface.SecuriteisSortedAsync(list, SortedSecurityCompletionHelper.CreateFullSortArgs(sortArgs));
                var completed = SortedSecurityCompletionHelper.CompleteWithMissingSecurities(sorted?.Securities, list);
                securities.ListSecurities = SecuritySortRange.ListSecuritiesGetRange(completed, sortArgs.Begin, sortArgs.Count == 0 ? completed.Count : sortArgs.Count);
            }
            catch (Exception ex)
            {
                TableServiceProvider.Instance.WeldalioContext?.GetInterface<ILogger>()?.Warning("本地列表排序失败" + ex);
            }
            return securities;
        }
    }
}
