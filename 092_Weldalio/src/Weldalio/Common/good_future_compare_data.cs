/*
 * Sorts security-to-field maps by one field and cuts out a page for grid display. It also caches
 * the security list of each block fetched through BlockRequestSecurityClass. A shared static
 * instance is exposed. When get_stock_list fetches a block it has not cached, it raises
 * receive_data_changed on the WPF dispatcher so listeners can refresh. A ReaderWriterLockSlim
 * guards OrderedList, and a lock on the dictionary itself guards the block cache.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk.StockDataCorrelation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

 
namespace Weldalio.Common
{
    public class good_future_compare_data 
    {
        public event stocklist_changed_handler receive_data_changed;

        public OrderedResult OrderBy(IEnumerable<KeyValuePair<Security, Dictionary<Field, object>>> data, SortArgs grid_sort_args)
        {
            // Bad values map to Double.MinValue in descending order and to Double.MaxValue
            // otherwise, so they land at the end whichever way the grid sorts.
            var sort_data = ( grid_sort_args.order == SortOrder.Desc ? data.OrderByDescending(v =>
            {
                var metric_value = v.Value[grid_sort_args.sort_by];
                if (metric_value.IsBad() && grid_sort_args.order == SortOrder.Desc)
                {
                    return Double.MinValue;
                }
                else if(metric_value.IsBad())
                {
                    return Double.MaxValue;
                }
                return metric_value;
            }) : data.OrderBy(v =>
            {
                var metric_value = v.Value[grid_sort_args.sort_by];
                if (metric_value.IsBad() && grid_sort_args.order == SortOrder.Desc)
                {
                    return Double.MinValue;
                }
                else if (metric_value.IsBad())
                {
                    return Double.MaxValue;
                }
                return metric_value;
            })).ToList();
            // Total counts every sorted item, not just the returned page.
            int total=sort_data.Count;
            // For example, 50 items with begin 40 and count 20 give end_index 10 and GetRange(40,
            // 10), the last 10 items. When begin is at or past the end, end_index is not positive
            // and an empty page is returned.
            int end_index = sort_data.Count - grid_sort_args.begin;
            List<Security> stk_list = new List<Security>();
            if (end_index > 0)
                stk_list = sort_data.Select(it=>it.Key).ToList().GetRange(grid_sort_args.begin, Math.Min(end_index, Math.Min(grid_sort_args.count, sort_data.Count)));
            return new OrderedResult() { Securities = stk_list, Total = total };
        }

        public OrderedResult MainContractOrderBy(IEnumerable<KeyValuePair<Security, Dictionary<Field, object>>> data, SortArgs grid_sort_args)
        {
            // Uses the same ordering and paging as OrderBy, with bad values last in either
            // direction.
            var sort_data = (grid_sort_args.order == SortOrder.Desc ? data.OrderByDescending(v =>
            {
                var metric_value = v.Value[grid_sort_args.sort_by];
                if (metric_value.IsBad() && grid_sort_args.order == SortOrder.Desc)
                {
                    return Double.MinValue;
                }
                else if (metric_value.IsBad())
                {
                    return Double.MaxValue;
                }
                return metric_value;
            }) : data.OrderBy(v =>
            {
                var metric_value = v.Value[grid_sort_args.sort_by];
                if (metric_value.IsBad() && grid_sort_args.order == SortOrder.Desc)
                {
                    return Double.MinValue;
                }
                else if (metric_value.IsBad())
                {
                    return Double.MaxValue;
                }
                return metric_value;
            })).ToList();
            int total = sort_data.Count;
            int end_index = sort_data.Count - grid_sort_args.begin;
            List<Security> stk_list = new List<Security>();
            if (end_index > 0)
                stk_list = sort_data.Select(it => it.Key).ToList().GetRange(grid_sort_args.begin, Math.Min(end_index, Math.Min(grid_sort_args.count, sort_data.Count)));
            return new OrderedResult() { Securities = stk_list, Total = total };
        }

        [Obsolete("没有地方用到，且会影响性能。")]
        public List<Security> GetOrderedAll(SortParam sortArgs)
        {
            // The read lock is released in finally, even when the indexer throws for a missing
            // key.
            locker.EnterReadLock();
            try
            {
                return OrderedList[sortArgs];
            }
            finally
            {
                locker.ExitReadLock();
            }
        }

        /// <summary>
        /// Private, so only get_stock_list fills it. Entries are added or replaced, never removed.
        /// </summary>
        Dictionary<Block, List<Security>> stock_future_securites = new Dictionary<Block, List<Security>>();

        Dictionary<SortParam, List<Security>> OrderedList = new Dictionary<SortParam, List<Security>>();
        private ReaderWriterLockSlim locker = new ReaderWriterLockSlim();
        public async Task<List<Security>> get_stock_list(Block block)
        {
            // Two calls for the same block can both pass this check before either adds to the
            // dictionary; both then fetch and the later result is kept.
            bool cached;
            lock (stock_future_securites)
                cached = stock_future_securites.ContainsKey(block);
            if (!cached)
            {
                var result = await BlockRequestSecurityClass.GetSecurity(new SecurityRequestModel(block, Weldalio.Sdk.StockDataCorrelation.Enum.RequestTypeEnum.ByBlockId));
                lock (stock_future_securites)
                    stock_future_securites[block] = result;
                // Raised only after a fresh fetch, not on cache hits. Dispatcher.Invoke runs the
                // handlers on the UI thread and waits for them, passing this as sender and null
                // arguments.
                if (receive_data_changed != null)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke((Action)(() => {
                        receive_data_changed(this, null);
                    }));
                }
            }

            // The list is read back under the lock rather than returning result, so a cache hit
            // and a fresh fetch take the same path.
            lock (stock_future_securites)
                return stock_future_securites[block];
        }



        public static good_future_compare_data instance = new good_future_compare_data();

    }
}
