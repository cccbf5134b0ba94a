/*
 * Builds a V2 request for one page of a saved result, identified by resultId and sorted by one
 * field, then sends it with a trace record keyed to the user id. The field supplies its ui_text
 * and its index to separate segments. The count, the result id and the page are each formatted
 * into their own template. Segments are joined in a fixed order in which the page segment comes
 * last, after the tail.
 */
using App.Text;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using System;
using System.Threading.Tasks;
namespace Weldalio.Core
{
    public static partial class DataCenterExtension
    {
        /// <summary>
        /// 获取知识库选股结果数据
        /// </summary>
        /// <param name="dataCenter">接口</param>
        /// <param name="field">需要获取的指标</param>
        /// <param name="sortOrder">排序方式</param>
        /// <param name="userId">用户ID</param>
        /// <param name="reportTime">Time</param>
        [ExcluedFromCodeCoverage]
        public static async Task<DataResponseV2> RequestQuotesBySecurityInfoAsync(this DataCenter dataCenter, int page, int count, int resultId, IwencaiField field, SortOrder sortOrder, string userId, DateTime? reportTime = null)
        {
            reportTime ??= DateTime.Now;

            var tableField = field;

            var reqTransactionId = StringTable.CachedString1142();
            // ui_text is appended directly to the function prefix, with no separator added between
            // them.
            var iwencaiFunction = StringTable.CachedString1143() + tableField.ui_text;
            var iwencaiFunctionParams = string.Format(StringTable.GetString785(), count);
            var iwencaiResult = string.Format(StringTable.GetString786(), resultId);
            var iwencaiKey = string.Format(StringTable.CachedString1144(), tableField.index);
            // The page number is formatted with a format string taken from the string table. It is
            // built here but placed at the end of the joined request.
            var indexStr = StringTable.GetString783() + page.ToString(StringTable.Text76());
            // Only Ascending (the positive order) selects the first sort token. Every other SortOrder value falls
            // to the second.
            var iwencaiSortOrder = StringTable.GetString788() + (sortOrder == SortOrder.Ascending ? StringTable.Text133() : StringTable.Text62());
            var extraStr = StringTable.CachedString1145();
            var tailStr = StringTable.CachedString1146();

            var requestParam = JoinAll(new string[] {
                reqTransactionId, iwencaiFunction, iwencaiFunctionParams, iwencaiResult, iwencaiKey, iwencaiSortOrder, extraStr, tailStr, indexStr });

            var requestInfo = CreateTraceInfo(requestParam, userId, reportTime, StringTable.Text64());

            var response = await dataCenter.RequestDataV2Async(requestParam, requestInfo);

            return response;
        }
    }
}
