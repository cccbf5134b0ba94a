using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Core;

namespace Weldalio.Table
{
    /// <summary>
    /// Sorts a block by the sort field's values on the historical day the table's provider holds:
    /// the block's securities, their snapshot of that day, ordered by the value, those without one
    /// last.
    /// </summary>
    internal class HistoricalDataSortStrategy : ISecuritySortStrategy
    {
        private readonly HistoricalDataProvider _provider;

        public HistoricalDataSortStrategy(HistoricalDataProvider provider, TableBusinessBase business)
        {
            _provider = provider;
        }

        public async Task<ListSecuritiesAndTotalCount> GetSecuritiesAsync(Block block, ISecuritySortArg sortArgs, Security security,
            TableBusinessBase bussiness, HashSet<Field> requestFields, IRequestService requestService)
        {
            var result = new ListSecuritiesAndTotalCount();
            var all = await requestService.RequestInterface.BlockSortedAsync(block.id, new SortArgs(0, 0, sortArgs.Order, QuoteFields.zero));
            var securities = all?.Securities?.ToList() ?? new List<Security>();
            result.TotalCount = securities.Count;
            var accessor = TableServiceProvider.Instance.WeldalioContext?.DataAccessor;
            if (securities.Count > 0 && accessor != null && sortArgs.Field is QuoteField field && _provider.SelectedDate.HasValue)
            {
                var parameters = accessor.ParameterFactory.HistorySnapshot.Create(_provider.SelectedDate.Value, securities, new[] { field }, _provider.SourceId);
                var snapshot = await accessor.QueryHistorySnapshotAsync(parameters);
                double ValueOf(Security it) =>
                    snapshot?.SnapshotData != null && snapshot.SnapshotData.TryGetValue(it, out var values)
                    && values.TryGetValue(field, out var value) && value is IConvertible
                        ? Convert.ToDouble(value) : double.NaN;
                var known = securities.Where(it => !double.IsNaN(ValueOf(it)));
                known = sortArgs.Order == SortOrder.Ascending ? known.OrderBy(ValueOf) : known.OrderByDescending(ValueOf);
                securities = known.Concat(securities.Where(it => double.IsNaN(ValueOf(it)))).ToList();
            }
            result.ListSecurities = SecuritySortRange.ListSecuritiesGetRange(securities, sortArgs.Begin, sortArgs.Count == 0 ? securities.Count : sortArgs.Count);
            return result;
        }
    }
}
