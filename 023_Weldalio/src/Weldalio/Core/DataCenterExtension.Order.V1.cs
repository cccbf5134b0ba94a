using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    /// <summary>
    /// What the V1 sort and realtime requests of DataCenterExtension.SecurityOrder/.DataRequests/.DataWithCache (and the requests of the
    /// other 023 partials) call:
    /// the split of a sort request by market, the merge of the markets' sorted rows, the local sort
    /// of securities over the data pool, and the request text and trace forms (the last forward to
    /// 121's JoinKeyValuesV2/V3 and AddRequestLog, which do the same work under their names).
    /// </summary>
    public static partial class DataCenterExtension
    {
        /// <summary>The key=value parts of a request, '&amp;'-joined (121's JoinKeyValuesV2).</summary>
        internal static string JoinAll(params string[] kvs) => JoinKeyValuesV2(kvs);

        /// <summary>The key=value parts of a V1 request, one a line (121's JoinKeyValuesV3).</summary>
        private static string JoinWithSeparator(params string[] kvs) => JoinKeyValuesV3(kvs);

        /// <summary>A list parameter: the key, '=', then the values joined by the given separator.</summary>
        private static string JoinFieldList(string key, IEnumerable<string> values, string separator)
        {
            return key + "=" + string.Join(separator, values);
        }

        /// <summary>The trace record of a request (121's AddRequestLog).</summary>
        private static HqStatisticTraceInfo CreateTraceInfo(string request, string pageId, DateTime? sendTime, string traceId)
            => AddRequestLog(request, pageId, sendTime, traceId);

        private static HqStatisticTraceInfo NewStatisticInfo(string request, string pageId, DateTime? sendTime, string traceId)
            => AddRequestLog(request, pageId, sendTime, traceId);

        private static HqStatisticTraceInfo GetDefaultHqStatisticRec(string request, string pageId, DateTime? sendTime, string traceId)
            => AddRequestLog(request, pageId, sendTime, traceId);

        private static HqStatisticTraceInfo CreateStatisticInfo(string request, string pageId, DateTime? sendTime)
            => AddRequestLog(request, pageId, sendTime);

        private static string JoinWrapped(string key, IEnumerable<string> values, string separator) => JoinFieldList(key, values, separator);

        /// <summary>A sort field that names nothing: none, or a field of id 0.</summary>
        private static bool IsNullOrEmpty(QuoteField field) => field == null || field.IsBad;

        /// <summary>
        /// One sort request a market, in the order the markets first come; a market without
        /// securities asks the server for the whole market (its code list left empty).
        /// </summary>
        private static List<IDictionary<Market, IEnumerable<Security>>> GroupSecuritiesByMarket(DataCenter dataCenter, IEnumerable<Market> markets)
        {
            return markets.Where(market => !Market.IsNullOrBad(market)).Distinct()
                .Select(market => (IDictionary<Market, IEnumerable<Security>>)new Dictionary<Market, IEnumerable<Security>>
                {
                    { market, Enumerable.Empty<Security>() }
                }).ToList();
        }

        /// <summary>The given securities as one sort request a market, in the order the markets first come.</summary>
        private static List<IDictionary<Market, IEnumerable<Security>>> SortByMarket(DataCenter dataCenter, IEnumerable<Security> securities)
        {
            return securities.Where(security => !Security.IsNullOrBad(security)).GroupBy(security => security.Market)
                .Select(group => (IDictionary<Market, IEnumerable<Security>>)new Dictionary<Market, IEnumerable<Security>>
                {
                    { group.Key, group.ToList() }
                }).ToList();
        }

        /// <summary>
        /// The markets' sorted rows merged into one order by the sort field's value, in the sort's
        /// direction; rows without a value of the field come last.
        /// </summary>
        private static List<Dictionary<QuoteField, object>> SortMergedResults(List<Dictionary<QuoteField, object>> rows, ISortQuoteParmeters sortParameters)
        {
            return OrderBySortValue(rows, row => row.TryGetValue(sortParameters.SortField, out object value) ? value : null, sortParameters.SortDirect);
        }

        /// <summary>
        /// The securities ordered by the sort field's value in the data pool (where the markets'
        /// replies were merged), then the asked window: from SortBegin (unless the server already
        /// windowed one market's reply), SortCount of them (all when SortCount is 0 or less).
        /// </summary>
        private static IEnumerable<Security> CreateSortedEnumerable(IEnumerable<Security> securities, ISortQuoteParmeters sortParameters, bool isOne)
        {
            var sorted = OrderBySortValue(securities.ToList(), security => DataPool.GetValue(security, sortParameters.SortField), sortParameters.SortDirect);
            return TakeSortWindow(sorted, isOne ? 0 : sortParameters.SortBegin, sortParameters.SortCount);
        }

        /// <summary>
        /// A sort without a sort field: no request, the securities in their given order, windowed
        /// as a sorted reply is, out of all of them.
        /// </summary>
        private static IResponse RequestLocalOrderSecuritiesV1(DataCenter dataCenter, IEnumerable<Security> securities, ISortQuoteParmeters sortParameters, string sourceSystem)
        {
            var list = (securities ?? Enumerable.Empty<Security>()).ToList();
            return new DataOrderResponseV1 { Securities = TakeSortWindow(list, sortParameters.SortBegin, sortParameters.SortCount), Total = list.Count };
        }

        /// <summary>
        /// The security of a reply row: its full_code value, the security itself or its text (as
        /// DataPool.MergeDataTable reads a row); a row without one gives the bad security.
        /// </summary>
        private static Security SecurityOfRow(Dictionary<QuoteField, object> row)
        {
            if (row == null || !row.TryGetValue(QuoteFields.full_code, out object value) || value == null)
            {
                return Security.BadSecurity;
            }
            return value as Security ?? Security.FromString(value.ToString());
        }

        private static List<T> TakeSortWindow<T>(List<T> items, int begin, int count)
        {
            var rest = items.Skip(Math.Max(begin, 0));
            return (count > 0 ? rest.Take(count) : rest).ToList();
        }

        /// <summary>
        /// A stable order by a value: numbers by their value, other values by their text; numbers
        /// before text, and a missing value (null, NaN) after both in either direction.
        /// </summary>
        private static List<T> OrderBySortValue<T>(List<T> items, Func<T, object> valueOf, SortOrder direction)
        {
            var keyed = items.Select((item, index) => new { item, index, value = valueOf(item) }).ToList();
            keyed.Sort((a, b) =>
            {
                int byValue = CompareSortValues(a.value, b.value, direction);
                return byValue != 0 ? byValue : a.index.CompareTo(b.index);
            });
            return keyed.Select(entry => entry.item).ToList();
        }

        private static int CompareSortValues(object a, object b, SortOrder direction)
        {
            int rankA = SortRank(a, out double numberA), rankB = SortRank(b, out double numberB);
            if (rankA != rankB || rankA == 2)
            {
                return rankA.CompareTo(rankB);
            }
            int order = rankA == 0 ? numberA.CompareTo(numberB) : string.CompareOrdinal(a.ToString(), b.ToString());
            return direction == SortOrder.Ascending ? order : -order;
        }

        /// <summary>0 a number, 1 a text, 2 no value.</summary>
        private static int SortRank(object value, out double number)
        {
            number = 0;
            if (value == null || value is DBNull)
            {
                return 2;
            }
            if (value is IConvertible convertible && !(value is string) && !(value is char))
            {
                try
                {
                    number = convertible.ToDouble(CultureInfo.InvariantCulture);
                    return double.IsNaN(number) ? 2 : 0;
                }
                catch (Exception exception) when (exception is FormatException || exception is InvalidCastException || exception is OverflowException)
                {
                    return 1;
                }
            }
            return 1;
        }
    }
}
