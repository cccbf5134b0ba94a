/*
 * Sorts points by weight, largest first, and breaks ties by close over previous close, largest
 * first; points equal in both compare as 0.
 */
using Weldalio.DataVisualization.Interface;
using System.Collections.Generic;

namespace Weldalio.DataVisualization.Component
{
    class KxydSeriesPointCompare : IComparer<KxydSeriesPoint>
    {
        public KxydSeriesPointCompare()
        { }

        /// <summary>
        /// 按重要性排序，大的排上面
        /// 细则，当weight相同时：
        /// 收盘价除以昨收价的比值，其值大的排上面
        /// </summary>
        public int Compare(KxydSeriesPoint x, KxydSeriesPoint y)
        {
            int res = 0;
            if (x.weight > y.weight)
                res = -1;
            else if (x.weight < y.weight)
                res = 1;
            else
            {
                // For example, with equal weights, x at 11/10 = 1.1 and y at 10.5/10 = 1.05 gives
                // -1, so x sorts first.
                double rate_x = x.close / x.pre;
                double rate_y = y.close / y.pre;
                if (rate_x > rate_y)
                    res = -1;
                else if (rate_x < rate_y)
                    res = 1;
            }
            return res;
        }
    }
}
