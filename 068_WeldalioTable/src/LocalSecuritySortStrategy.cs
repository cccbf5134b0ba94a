/*
 * Returns one page of a block's locally held securities, with the full list size as the total; any
 * exception is logged as a warning and an empty result is returned.
 */
using System;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Core;

namespace Weldalio.Table
{
    internal class LocalSecuritySortStrategy : ISecuritySortStrategy
    {
        public async Task<ListSecuritiesAndTotalCount> GetSecuritiesAsync(Block block, ISecuritySortArg sortArgs, Security security, TableBusinessBase bussiness, System.Collections.Generic.HashSet<Field> requestFields, IRequestService requestService)
        {
            var securities = new ListSecuritiesAndTotalCount();
            try
            {
              var  list = requestService.RequestInterface.GetSecuritiesByBlockIdAsync(block);
                // The count is clamped to what remains after Begin: 50 members, Begin 40, Count 20
                // give 10; Begin 60 gives 0.
                securities.ListSecurities = SecuritySortRange.ListSecuritiesGetRange(list, sortArgs.Begin, Math.Max(0, Math.Min(list.Count - sortArgs.Begin, sortArgs.Count)));
                securities.TotalCount = list.Count;
            }
            catch (Exception ex)
            {
                ILogger mylogger = TableServiceProvider.Instance.WeldalioContext.GetInterface<ILogger>();
                mylogger.Warning("本地按代码排序" + ex?.ToString());
            }

            return securities;
        }
    }
}
