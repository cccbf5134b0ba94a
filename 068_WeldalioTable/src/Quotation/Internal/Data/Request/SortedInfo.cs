/*
 * Keeps a sorted list of securities with a total count, patches it in place as results arrive, and
 * reads it back by range.
 */
using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Table.Quotation.Internal.Data.Request
{
    /// <summary>
    /// 回价时由于已经缓存了数据，所以需要修改的时候
    /// 直接修改当前对象并返回，而不需要new
    /// </summary>
    internal class SortedInfo
    {
        public bool IsNeedUpdate { get; set; }
        public int Total { get; set; }
        private List<Security> Securities { get; set; }

        public SortedInfo(List<Security> securities, int total)
        {
            Total = total;
            Securities = securities;
        }

        /// <summary>
        /// Writes results starting at begin, overwriting existing slots and appending once the end
        /// of the list is reached; e.g. with 4 items, begin 3 and two results, slot 3 is replaced
        /// and one item is appended. If begin exceeds the count, results are appended at the end.
        /// </summary>
        internal void SetResult(int begin, List<Security> securities)
        {
            int index = begin;
            foreach (var nSecurity in securities)
            {
                // 补齐数据
                if (index < this.Securities.Count)
                {
                    this.Securities[index++] = nSecurity;
                }
                // 新增数据
                else
                {
                    Securities.Add(nSecurity);
                    index++;
                }
            }
        }

        internal List<Security> GetRange(int start, int count)
        {
            if (Securities is null)
            {
                return null;
            }
            if (start < 0 || count < 0)
            {
                return null;
            }
            var total = Securities.Count;
            // Returns null rather than throwing for any range not fully inside the list, e.g.
            // start 8, count 5, total 10; null is also returned when any entry in the range is
            // null or bad.
            if (start >= total || ((start + count) > total))
            {
                return null;
            }
            var list = Securities.GetRange(start, count);
            if (list.Any(sec => Security.IsNullOrBad(sec)))
            {
                return null;
            }
            return list;
        }
    }
}
