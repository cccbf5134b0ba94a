/*
 * Sorts a block's securities by a field that is compared locally rather than by the server. It
 * fetches every security in the block ordered by latest, then requests the requested field's
 * values for them. It sorts the list with SpecialCalcFieldcomparer and cuts out the visible
 * window. ConvertFields can substitute the field the comparer sorts by. Errors are logged, and an
 * empty or partial result is returned.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Table
{
    class KeZhuanBondsSortStrategy : ISecuritySortStrategy
    {
        public async Task<ListSecuritiesAndTotalCount> GetSecuritiesAsync(Block block, ISecuritySortArg sortArgs, Security security, TableBusinessBase bussiness, HashSet<Field> requestFields, IRequestService requestService)
        {
            var securities = new ListSecuritiesAndTotalCount();
            try
            {
                // Begin and count of zero together with a fixed ordering fetch the block's
                // securities. The real order is decided locally below.
                SortArgs arg = new SortArgs(0, 0, SortOrder.Descending, QuoteFields.latest);
                var replyData = await requestService.RequestInterface.RequestSortDataAsync(block.id, arg);
                var seclist = replyData.securities?.ToList() ?? new List<Security>();

                var codelist = new List<QuoteField>(){ sortArgs.Field as QuoteField };
                var fieldAndValuesMapResult = await requestService.RequestInterface.RequestQuoteFieldData(seclist, codelist);
                var fieldAndValuesMap = fieldAndValuesMapResult.Data;

                var typedefine = sortArgs.Field as Weldalio.Core.QuoteField;
                // The values were fetched for the original field, but the comparer is given the
                // mapped field. ZGJC compares as security_name and ZGZF as rise_percentage.
                if (ConvertFields.ContainsKey(typedefine))
                {
                    typedefine = ConvertFields[typedefine];
                }

                // Inner keys are cast from QuoteField to Field to build the
                // security-to-field-to-value lookup the comparer expects.
                seclist.Sort(new Weldalio.Widgets.SpecialCalcFieldcomparer(fieldAndValuesMap.ToDictionary(it => it.Key, it => it.Value.ToDictionary(v => (Field)v.Key, v => v.Value)), sortArgs.Order == SortOrder.Descending, typedefine));
                // The window is clamped to the rows left. With 40 securities, Begin 35 and Count
                // 10, rows 35–39 are returned.
                securities.ListSecurities = SecuritySortRange.ListSecuritiesGetRange(seclist, sortArgs.Begin, Math.Max(0, Math.Min(seclist.Count - (sortArgs.Begin), sortArgs.Count)));
                securities.TotalCount = seclist.Count;
            }
            catch (Exception ex)
            {
                var logService = TableServiceProvider.Instance.WeldalioContext.GetInterface<ILogger>();
                logService?.Warning("特殊计算字段排序失败" + ex);
            }
            return securities;
        }
        /// <summary>
        /// Fields listed as handled by this strategy.
        /// </summary>
        public static readonly List<QuoteField> SurportedFields = new List<QuoteField>()
        {
            QuoteFields.ZGJC, QuoteFields.ZGJG, QuoteFields.ZGZF, QuoteFields.ZGJZ, QuoteFields.ZGYJ, QuoteFields.TLKJ, QuoteFields.ZGDM,
        };
        /// <summary>
        /// Maps a requested field to the field the comparer sorts by. Fields not listed keep their
        /// own meaning.
        /// </summary>
        internal Dictionary<Field, Weldalio.Core.QuoteField> ConvertFields = new Dictionary<Field, Weldalio.Core.QuoteField>()
        {
            { QuoteFields.ZGJC, QuoteFields.security_name},
            { QuoteFields.ZGZF, QuoteFields.rise_percentage},
        };
    }
}
