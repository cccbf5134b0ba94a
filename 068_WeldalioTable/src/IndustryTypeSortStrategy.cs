/*
 * Sorts the securities related to one security and returns a window plus a total, choosing one of
 * three paths by the real sort field. For Iwencai, Telsatix and industry fields, the full related
 * list is fetched by full_code and then sorted by the requested field through
 * SecuriteisSortedAsync. Limit-up state, type and time fields first get an unwindowed list by
 * calling this method again with rise_percentage. That list then goes to
 * LocalContractorSortStrategy. All other fields are sorted and windowed by
 * RequestRelatedSecurities itself. Failures are logged, and the partly filled result is returned.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Table
{
    class IndustryTypeSortStrategy : ISecuritySortStrategy
    {
        public async Task<ListSecuritiesAndTotalCount> GetSecuritiesAsync(Block block, ISecuritySortArg sortArgs, Security security, TableBusinessBase bussiness, HashSet<Field> requestFields, IRequestService requestService)
        {
            var securities = new ListSecuritiesAndTotalCount();

            try
            {
                Field sortField = TableFieldHelper.GetRealField(sortArgs.Field);
                if (sortField is Weldalio.Core.IwencaiField || sortField is Weldalio.Sdk.Datas.Telsatix.TelsatixField || sortField.Equals(QuoteFields.industry))
                {
                    // Begin and count of zero ask for the related list unwindowed. The requested
                    // window is applied only in the second request below.
                    var sortReply = await requestService.RequestInterface.RequestRelatedSecurities(
                           security, 0, 0,
                           QuoteFields.full_code,
                           sortArgs.Order, "");

                    // No related securities ends the call with an empty list and a TotalCount of
                    // 0, before the sort request is made.
                    if (sortReply.securities.Count == 0)
                    {
                        securities.ListSecurities = sortReply.securities.ToList();
                        securities.TotalCount = sortReply.securities.Count;
                        return securities;
                    }
                    var replyData = await requestService.RequestInterface.SecuriteisSortedAsync(sortReply.securities.ToList(),
                            new SortArgs((int)sortArgs.Begin, (short)sortArgs.Count, sortArgs.Order, sortArgs.Field)
                            );
                    // A null reply yields an empty list, while the total still reports how many
                    // related securities exist.
                    securities.ListSecurities = replyData?.Securities.ToList() ?? new List<Security>();
                    securities.TotalCount = sortReply.securities.Count;

                    return securities;
                }

                Security querySecurity = security;
                if (sortField.FieldID.Equals(QuoteFields.RiseLimitState.FieldID) || sortField.Equals(QuoteFields.RiseLimitType)
                    || sortField.FieldID.Equals(QuoteFields.SCZTTIME.FieldID) || sortField.Equals(QuoteFields.ZZZTTIME))
                {
                    // Begin and Count are zero, so the nested call returns the related list
                    // without a visible window. The exclusions are copied so the nested request
                    // filters the same securities.
                    var sortArg = new SortArgs(0, 0, sortArgs.Order, QuoteFields.rise_percentage)
                    { ExcludeBlock = sortArgs.ExcludeBlock, ExcludeCodes = sortArgs.ExcludeCodes };
                    securities = await GetSecuritiesAsync(block, sortArg, querySecurity, bussiness, requestFields, requestService);
                    if (securities.TotalCount <= 0)
                        return securities;

                    // The local strategy receives the prefetched list through ListLocalSecurities
                    // together with the original sortArgs. Ordering by the limit-up field
                    // therefore happens over that list.
                    securities = await new LocalContractorSortStrategy() { ListLocalSecurities = securities.ListSecurities }
                                     .GetSecuritiesAsync(block, sortArgs, querySecurity, bussiness, requestFields, requestService);
                    return securities;
                }
                var reply = await requestService.RequestInterface.RequestRelatedSecurities(querySecurity,
                    (int)sortArgs.Begin, sortArgs.Count, sortField as Weldalio.Core.QuoteField, sortArgs.Order);

                // A bad, null or empty reply returns the default result, with no rows and a
                // TotalCount of 0.
                if (reply.IsBad || reply.securities == null || reply.securities.Count == 0)
                    return securities;
                if (querySecurity.Equals(security))
                {
                    securities.ListSecurities = reply.securities.ToList();
                    // The server's Total, not the window length, is reported so that paging covers
                    // the whole related list.
                    securities.TotalCount = (int)reply.Total;
                    return securities;
                }

                securities.ListSecurities = SecuritySortRange.ListSecuritiesGetRange(securities.ListSecurities, sortArgs.Begin, Math.Max(0, Math.Min(securities.ListSecurities.Count - (sortArgs.Begin), sortArgs.Count)));
            }
            catch (Exception ex)
            {
                var logService = TableServiceProvider.Instance.WeldalioContext.GetInterface<ILogger>();
                logService?.Warning("关联报价排序失败" + ex);
            }
            return securities;
        }
    }
}
